// Stand-in for the Evverex Administrator web service, which can't be had here: the HTTP and SOAP
// side of the replacement. Each call is read and answered with XmlSerializer in the form of the
// proxy's own method, so the proxy's types are the message types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using Proxy = VelmeFen.EvverexAdministratorService.AdministratorService;

namespace AdministratorServiceStub
{
    /// <summary>
    /// Listens on one URL prefix and answers one call at a time. A session is a cookie that login
    /// gives and logout ends; every other call needs a live one.
    /// </summary>
    public class Server
    {
        /// <summary>
        /// Serves a SOAP endpoint on a background thread, handling one request at a time: the first
        /// child of the SOAP Body names a proxy method, and serializers built from that method's
        /// parameters and return type read the arguments and write the reply. Call runs the method
        /// on the directory, with sessions mapping a cookie to a login that is set as the
        /// directory's current user. Errors become a soap:Client fault with status 500.
        /// </summary>
        const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        const string SessionCookie = "session";

        readonly HttpListener _listener = new HttpListener();
        readonly Directory _directory;
        readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();

        public Server(Directory directory, string prefix)
        {
            _directory = directory;
            _listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Run) { IsBackground = true }.Start();
        }

        void Run()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            MemoryStream body = new MemoryStream();
            try
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlElement call = (XmlElement)request.GetElementsByTagName("Body", SoapNamespace)[0].SelectSingleNode("*");
                MethodInfo method = typeof(Proxy).GetMethod(call.LocalName);
                if (method == null)
                    throw new Exception("Unknown method " + call.LocalName);
                SoapDocumentMethodAttribute soap = (SoapDocumentMethodAttribute)method.GetCustomAttributes(typeof(SoapDocumentMethodAttribute), false)[0];

                XmlSerializer input = Serializer(method.Name, soap.RequestNamespace,
                    method.GetParameters().Select(p => Member(p.Name, p.ParameterType, p)).ToArray());
                object[] args = (object[])input.Deserialize(new XmlNodeReader(call));
                object result = Call(context, method.Name, args);

                XmlSerializer output = Serializer(method.Name + "Response", soap.ResponseNamespace,
                    new[] { Member(method.Name + "Result", method.ReturnType, method.ReturnTypeCustomAttributes) });
                using (XmlWriter writer = Envelope(body))
                {
                    output.Serialize(writer, new object[] { result });
                }
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException || e is InvalidOperationException && e.InnerException != null)
                    e = e.InnerException;
                body.SetLength(0);
                using (XmlWriter writer = Envelope(body))
                {
                    writer.WriteStartElement("soap", "Fault", SoapNamespace);
                    writer.WriteElementString("faultcode", "soap:Client");
                    writer.WriteElementString("faultstring", e.Message);
                    writer.WriteEndElement();
                }
                context.Response.StatusCode = 500;
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body.GetBuffer(), 0, (int)body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Runs one web method: login and logout make and end the session, the others run on the
        /// directory as the session's user.
        /// </summary>
        object Call(HttpListenerContext context, string name, object[] args)
        {
            Cookie cookie = context.Request.Cookies[SessionCookie];
            if (name == "login")
            {
                bool valid = _directory.login((string)args[0], (string)args[1]);
                if (valid)
                {
                    string session = Guid.NewGuid().ToString("N");
                    _sessions[session] = (string)args[0];
                    context.Response.Headers.Add("Set-Cookie", SessionCookie + "=" + session + "; path=/");
                }
                return valid;
            }
            if (cookie == null || !_sessions.ContainsKey(cookie.Value))
                throw new Exception("No session: use login before");
            if (name == "logout")
                return _sessions.Remove(cookie.Value);
            _directory.current = _sessions[cookie.Value];
            return typeof(Directory).GetMethod(name).Invoke(_directory, args);
        }

        static XmlReflectionMember Member(string name, Type type, ICustomAttributeProvider attributes)
        {
            return new XmlReflectionMember { MemberName = name, MemberType = type, XmlAttributes = new XmlAttributes(attributes) };
        }

        static XmlSerializer Serializer(string element, string ns, XmlReflectionMember[] members)
        {
            XmlMembersMapping mapping = new XmlReflectionImporter().ImportMembersMapping(element, ns, members, true);
            return XmlSerializer.FromMappings(new XmlMapping[] { mapping })[0];
        }

        /// <summary>
        /// Opens soap:Envelope and soap:Body; disposing the writer closes them.
        /// </summary>
        static XmlWriter Envelope(Stream stream)
        {
            XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) });
            writer.WriteStartElement("soap", "Envelope", SoapNamespace);
            writer.WriteStartElement("soap", "Body", SoapNamespace);
            return writer;
        }
    }
}
