// Stand-in for the Evverex Administrator web service, which can't be had here: the directory that
// the replacement serves and its web methods, computed from the directory on every call.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using VelmeFen.EvverexAdministratorService;

namespace AdministratorServiceStub
{
    /// <summary>
    /// The directory file: the records in the proxy's own data classes, the accounts that may sign
    /// in and the memberships of users. All in the service's namespace, times as
    /// "yyyy-MM-dd HH:mm:ss".
    /// </summary>
    [XmlRoot("directory", Namespace = Namespace)]
    public class Directory
    {
        public const string Namespace = "urn:AdministratorService";

        [XmlElement("account")] public Account[] accounts = new Account[0];
        [XmlElement("organization")] public OrganizationSoap[] organizations = new OrganizationSoap[0];
        [XmlElement("group")] public GroupSoap[] groups = new GroupSoap[0];
        [XmlElement("department")] public DepartmentSoap[] departments = new DepartmentSoap[0];
        [XmlElement("job")] public JobSoap[] jobs = new JobSoap[0];
        [XmlElement("classificator")] public ClassificatorSoap[] classificators = new ClassificatorSoap[0];
        [XmlElement("user")] public UserSoap[] users = new UserSoap[0];
        [XmlElement("process")] public ProcessSoap[] processes = new ProcessSoap[0];
        [XmlElement("objectdef")] public ObjectdefSoap[] objectdefs = new ObjectdefSoap[0];
        [XmlElement("attributedef")] public AttributedefSoap[] attributedefs = new AttributedefSoap[0];
        [XmlElement("objectref")] public ObjectrefComplexSoap[] objectrefs = new ObjectrefComplexSoap[0];
        [XmlElement("member")] public Member[] members = new Member[0];

        /// <summary>
        /// Login of the signed-in user of the call being answered.
        /// </summary>
        [XmlIgnore] public string current;

        public static Directory Load(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return (Directory)new XmlSerializer(typeof(Directory)).Deserialize(stream);
        }

        public bool login(string login, string password)
        {
            return accounts.Any(a => a.login == login && a.password == password);
        }

        #region organizations, groups, departments, jobs, classificators

        public OrganizationSoap[] getOrganizations()
        {
            string user = users.First(u => u.login == current).id;
            return organizations.Where(o => members.Any(m => m.user == user && m.organization == o.id)).ToArray();
        }

        public OrganizationSoap getOrganization(string key) { return organizations.FirstOrDefault(o => o.code == key); }

        public GroupSoap[] getGroups(OrganizationSoap organization) { return groups.Where(g => g.oid == organization.id).ToArray(); }
        public GroupSoap getGroup(OrganizationSoap organization, string key) { return getGroups(organization).FirstOrDefault(g => g.code == key); }
        public UserSoap[] getGroupUsers(GroupSoap group) { return users.Where(u => members.Any(m => m.user == u.id && m.group == group.id)).ToArray(); }

        public DepartmentSoap[] getDepartments(OrganizationSoap organization) { return departments.Where(d => d.oid == organization.id).ToArray(); }
        public DepartmentSoap getDepartment(OrganizationSoap organization, string key) { return getDepartments(organization).FirstOrDefault(d => d.code == key); }
        public DepartmentSoap[] getUserDepartments(UserSoap user) { return departments.Where(d => members.Any(m => m.user == user.id && m.department == d.id)).ToArray(); }

        public JobSoap[] getJobs(OrganizationSoap organization) { return jobs.Where(j => j.oid == organization.id).ToArray(); }
        public JobSoap getJob(OrganizationSoap organization, string key) { return getJobs(organization).FirstOrDefault(j => j.code == key); }
        public JobSoap[] getUserJobs(UserSoap user) { return jobs.Where(j => members.Any(m => m.user == user.id && m.job == j.id)).ToArray(); }

        public ClassificatorSoap[] getClassificators(OrganizationSoap organization) { return classificators.Where(c => c.oid == organization.id).ToArray(); }
        public ClassificatorSoap getClassificator(OrganizationSoap organization, string key) { return getClassificators(organization).FirstOrDefault(c => c.code == key); }

        #endregion

        #region users

        /// <summary>
        /// Users of the organization; spare null takes all, true only those in temporary storage,
        /// false the others.
        /// </summary>
        UserSoap[] Users(OrganizationSoap organization, bool? spare)
        {
            return users.Where(u => members.Any(m => m.user == u.id && m.organization == organization.id
                && (spare == null || m.spare == spare))).ToArray();
        }

        public UserSoap[] getAllUsers(OrganizationSoap organization) { return Users(organization, null); }
        public UserSoap getAllUser(OrganizationSoap organization, string key) { return Users(organization, null).FirstOrDefault(u => u.login == key); }
        public UserSoap[] getUsers(OrganizationSoap organization) { return Users(organization, false); }
        public UserSoap getUser(OrganizationSoap organization, string key) { return Users(organization, false).FirstOrDefault(u => u.login == key); }
        public UserSoap[] getSpareUsers(OrganizationSoap organization) { return Users(organization, true); }
        public UserSoap getSpareUser(OrganizationSoap organization, string key) { return Users(organization, true).FirstOrDefault(u => u.login == key); }

        #endregion

        #region processes, objectdefs, attributedefs

        public ProcessSoap[] getAllProcesses() { return processes; }
        public ProcessSoap[] getProcesses(OrganizationSoap organization) { return processes.Where(p => p.oid == organization.id).ToArray(); }
        public ProcessSoap getProcess(OrganizationSoap organization, string key) { return getProcesses(organization).FirstOrDefault(p => p.code == key); }
        public ProcessSoap[] getUserProcesses(UserSoap user) { return processes.Where(p => members.Any(m => m.user == user.id && m.process == p.id)).ToArray(); }
        public ProcessSoap getUserProcess(UserSoap user, string key) { return getUserProcesses(user).FirstOrDefault(p => p.code == key); }

        public ObjectdefSoap[] getAllObjectdefs() { return objectdefs; }
        public ObjectdefSoap[] getObjectdefs(ProcessSoap process) { return objectdefs.Where(o => o.pid == process.id).ToArray(); }
        public ObjectdefSoap getObjectdef(ProcessSoap process, string key) { return getObjectdefs(process).FirstOrDefault(o => o.code == key); }

        public AttributedefSoap[] getAttributedefs(ObjectdefSoap objectdef) { return attributedefs.Where(a => a.objid == objectdef.id).ToArray(); }
        public AttributedefSoap getAttributedef(ObjectdefSoap objectdef, string key) { return getAttributedefs(objectdef).FirstOrDefault(a => a.code == key); }

        #endregion

        #region objectrefs

        /// <summary>
        /// The objectrefs of the objectdef that, for each condition, hold under the attribute whose
        /// code is its key a value whose text is one of its values; with only the named attributes
        /// (all when none are named), offset rows skipped and at most limit rows. Sorting is not
        /// done.
        /// </summary>
        public ObjectrefComplexSoap[] getObjectrefs(ObjectdefSoap objectdef, string[] attributes, KeyValuesPairSoap[] conditions,
            SortPairSoap[] sort, int? limit, int? offset)
        {
            attributes = attributes ?? new string[0];
            var found = objectrefs.Where(o => o.defid == objectdef.id && (conditions ?? new KeyValuesPairSoap[0]).All(c =>
                (o.attributerefs ?? new AttributerefSimpleSoap[0]).Any(a => a.code == c.key && (a.values ?? new object[0]).Any(v => c.values.Contains(Text(v))))));
            found = found.Skip(offset ?? 0).Take(limit ?? int.MaxValue);
            return found.Select(o =>
            {
                ObjectrefComplexSoap copy = Copy<ObjectrefComplexSoap>(o);
                if (attributes.Length > 0 && o.attributerefs != null)
                    copy.attributerefs = o.attributerefs.Where(a => attributes.Contains(a.code)).ToArray();
                return copy;
            }).ToArray();
        }

        public ObjectrefComplexSoap getObjectref(string id) { return objectrefs.FirstOrDefault(o => o.id == id); }

        public ObjectrefXMLSoap[] getObjectrefsXML(ObjectdefSoap objectdef, string[] attributes, KeyValuesPairSoap[] conditions)
        {
            return getObjectrefs(objectdef, attributes, conditions, null, null, null).Select(ToXml).ToArray();
        }

        public ObjectrefXMLSoap getObjectrefXML(string id)
        {
            ObjectrefComplexSoap objectref = getObjectref(id);
            return objectref == null ? null : ToXml(objectref);
        }

        /// <summary>
        /// The text that a condition compares: text itself, a decimal in the invariant culture, a
        /// record its id.
        /// </summary>
        static string Text(object value)
        {
            if (value is string) return (string)value;
            if (value is decimal) return ((decimal)value).ToString(CultureInfo.InvariantCulture);
            return (string)value.GetType().GetField("id").GetValue(value);
        }

        static ObjectrefXMLSoap ToXml(ObjectrefComplexSoap objectref)
        {
            ObjectrefXMLSoap result = Copy<ObjectrefXMLSoap>(objectref);
            result.attributerefs = Xml("attributerefs", objectref.attributerefs);
            result.status = Xml("status", objectref.status);
            return result;
        }

        /// <summary>
        /// The XML text of a value under the given root element; empty text for none.
        /// </summary>
        static string Xml(string root, object value)
        {
            if (value == null)
                return "";
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new XmlSerializer(value.GetType(), new XmlRootAttribute(root) { Namespace = Namespace }).Serialize(writer, value);
            return text.ToString();
        }

        /// <summary>
        /// A new T with the fields of source that have the same name and type.
        /// </summary>
        static T Copy<T>(object source) where T : new()
        {
            T copy = new T();
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                FieldInfo from = source.GetType().GetField(field.Name);
                if (from != null && from.FieldType == field.FieldType)
                    field.SetValue(copy, from.GetValue(source));
            }
            return copy;
        }

        #endregion
    }

    /// <summary>
    /// An account that may sign in: the login of a user and its password.
    /// </summary>
    public class Account
    {
        [XmlAttribute] public string login;
        [XmlAttribute] public string password;
    }

    /// <summary>
    /// A user's membership, by id: of an organization (spare: in its temporary storage), a group,
    /// a department, a job title or a process.
    /// </summary>
    public class Member
    {
        [XmlAttribute] public string user;
        [XmlAttribute] public string organization;
        [XmlAttribute] public bool spare;
        [XmlAttribute] public string group;
        [XmlAttribute] public string department;
        [XmlAttribute] public string job;
        [XmlAttribute] public string process;
    }
}
