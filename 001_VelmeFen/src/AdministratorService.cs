using System;

using VelmeFen.EvverexAdministratorService;
using VelmeFen.Properties;
using Microsoft.Win32;
using System.Net;

namespace VelmeFen
{
    #region administratorService
    /// <summary>
    /// Simple class.
    /// </summary>
    public class AdministratorService
    {
        #region private

        /// <summary>
        /// Login, password and session are static, so every AdministratorService instance in the
        /// process shares them. A login through one instance changes the credentials and the
        /// connection that all other instances use.
        /// </summary>
        internal static String _login;
        internal static String _password;
        
        /// <summary>
        /// This is the single cached, logged-in proxy. It is null before a successful login, after
        /// a failed one and after logout. GetAdministratorService creates it, and login and logout
        /// clear it.
        /// </summary>
        internal static EvverexAdministratorService.AdministratorService _service;

        /// <summary>
        /// This builds a proxy from the current user's Internet Settings in the registry. It
        /// returns null when the proxy is not switched on there.
        /// </summary>
        internal static WebProxy CheckProxy()
        {
            // This is a process-wide ServicePointManager setting, so it affects every HTTP request
            // in the application, not only this service. With it off, POST bodies are sent at once
            // instead of first sending an "Expect: 100-continue" header and waiting for the server
            // to reply.
            ServicePointManager.Expect100Continue = false;
            
            RegistryKey registry = Registry.CurrentUser.OpenSubKey(
                @"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);
            
            // Convert.ToInt32 turns a missing value (null) into 0. An absent ProxyEnable entry
            // therefore counts as "no proxy" instead of throwing.
            object ProxyEnable = registry.GetValue("ProxyEnable");
            if (Convert.ToInt32(ProxyEnable) == 1)
            {
                // The ProxyServer text is passed to WebProxy exactly as stored. A missing value
                // becomes an empty string through Convert.ToString.
                Object ProxyServer = registry.GetValue("ProxyServer");
                
                WebProxy proxy = new WebProxy(Convert.ToString(ProxyServer));
                        
                // Local addresses skip the proxy.
                proxy.BypassProxyOnLocal = true;
                // The proxy is authenticated with the Windows credentials of the current user, so
                // no separate proxy login is asked for.
                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                            
                registry.Close();
                return proxy;
            }
            
            // Null is also the result when ProxyEnable holds any value other than 1, for example
            // 0.
            registry.Close();
            return null;
        }

        /// <summary>
        /// This lazily creates and logs in the shared service. A new connection is only attempted
        /// when none is cached and both a login and a password are stored. Otherwise the cached
        /// instance is returned, or null if there are no credentials. It never throws for a failed
        /// login. A rejected login and any exception during login both leave _service null and
        /// return null, so callers only see null.
        /// </summary>
        internal static EvverexAdministratorService.AdministratorService GetAdministratorService()
        {
            if (_service == null && _login != null && _password != null)
            {
                _service = new EvverexAdministratorService.AdministratorService();
                // This lets the client accept compressed HTTP responses.
                _service.EnableDecompression = true;
                
                // The container keeps cookies set by the login call and sends them with every
                // later call on this same instance. A session held in cookies therefore depends on
                // reusing _service, not on creating a new one.
                _service.CookieContainer = new CookieContainer();
                
                try
                {
                    // The proxy must be assigned before login(), because login is the first
                    // request that goes over the network.
                    _service.Proxy = CheckProxy();
                    
                    // The service itself decides whether the credentials are valid. A false result
                    // is treated the same as an exception.
                    if (_service.login(_login, _password))
                        return _service;
                    else
                    {
                        // The instance is disposed and cleared so that the next call tries a fresh
                        // login instead of reusing an unauthenticated one.
                        _service.Dispose();
                        _service = null;
                    }
                }
                catch
                {
                    // Any exception, whether network, SOAP fault or proxy, is swallowed here.
                    // Callers get null and never see the cause.
                    _service.Dispose();
                    _service = null;

                    return null;
                }
            }

            return _service;
        }

        #endregion

        #region public

        #region logins

        /// <summary>
        /// Stores login and password for future http connection.
        /// </summary>
        public bool login(String login, String password)
        {
            if (login.Trim().Length == 0)
                throw new Exception(Resources.EmptyLoginFailed);
            
            if (password.Trim().Length == 0)
                throw new Exception(Resources.EmptyPasswordFailed);
            
            // Credentials are stored before connecting and stay stored even if the login fails. A
            // later call will therefore try them again.
            _login = login;
            _password = password;
            
            // A cached session is dropped, so that the new credentials are always sent to the
            // server.
            if (_service != null)
            {
                _service.Dispose();
                _service = null;
            }
            return GetAdministratorService() != null;
        }

        /// <summary>
        /// This returns false without contacting the server only when no session exists and none
        /// can be made. If a session is not cached but credentials are stored, this first logs in
        /// again and then logs out.
        /// </summary>
        public bool logout()
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                return false;

            // The server's result is returned, but the local session is cleared after the call
            // whatever that result is.
            bool res = service.logout();
            
            _service.Dispose();
            // The stored login and password are kept. The next public call will therefore log in
            // again on its own.
            _service = null;
            
            return res;
        }

        #endregion
        
        #region organization

        /// <summary>
        /// Returns collection of organizations which current user has access to. See also <see cref="OrganizationSoap"/>.
        /// </summary>
        /// <returns>array of organization</returns>
        public OrganizationSoap[] getOrganizations()
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            // The set of organisations returned depends on the account that logged in.
            return service.getOrganizations();
        }

        /// <summary>
        /// Returns organization object by its key. See also <see cref="OrganizationSoap"/>.
        /// </summary>
        /// <param name="key">organization key</param>
        /// <returns>organization object</returns>
        public OrganizationSoap getOrganization(String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            // The key is passed through without checking, so null or unknown keys are handled by
            // the service.
            return service.getOrganization(key);
        }

        #endregion

        #region groups

        /// <summary>
        /// Returns collection of groups defined for specific organization. See <see cref="GroupSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <returns>array of groups</returns>
        public GroupSoap[] getGroups(OrganizationSoap organization)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getGroups(organization);
        }

        /// <summary>
        /// Returns group object for organization by organization key. See <see cref="GroupSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <param name="key">group key</param>
        /// <returns>group object</returns>
        public GroupSoap getGroup(OrganizationSoap organization, String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getGroup(organization, key);
        }

        #endregion

        #region group users

        /// <summary>
        /// Returns collection of users associated with specified permission group. See also <see cref="UserSoap"/> and <see cref="GroupSoap"/>.
        /// </summary>
        /// <param name="group">group object</param>
        /// <returns>array of users</returns>
        public UserSoap[] getGroupUsers(GroupSoap group)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getGroupUsers(group);
        }

        #endregion

        #region department

        /// <summary>
        /// Returns collection of departments defined for specified organization. See also
        /// <see cref="DepartmentSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <returns>array of departments</returns>
        public DepartmentSoap[] getDepartments(OrganizationSoap organization)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getDepartments(organization);
        }

        /// <summary>
        /// Returns department object by organization object and department key. 
        /// See also <see cref="OrganizationSoap"/> and <see cref="DepartmentSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <param name="key">department key</param>
        /// <returns>department object</returns>
        public DepartmentSoap getDepartment(OrganizationSoap organization, String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getDepartment(organization, key);
        }

        #endregion

        #region user departments

        /// <summary>
        /// Returns collection of departments associated with specified user. See also <see cref="UserSoap"/>
        /// and <see cref="DepartmentSoap"/>.
        /// </summary>
        /// <param name="user">user object</param>
        /// <returns>array of departments</returns>
        public DepartmentSoap[] getUserDepartments(UserSoap user)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getUserDepartments(user);
        }

        #endregion

        #region jobs

        /// <summary>
        /// Returns collection of job titles defined for specified organization. See also <see cref="JobSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <returns>array of jobs</returns>
        public JobSoap[] getJobs(OrganizationSoap organization)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getJobs(organization);
        }

        /// <summary>
        /// Returns job title object by organization object and job key. 
        /// See also <see cref="OrganizationSoap"/> and <see cref="JobSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <param name="key">job key</param>
        /// <returns>job object</returns>
        public JobSoap getJob(OrganizationSoap organization, String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getJob(organization, key);
        }

        #endregion

        #region user jobs

        /// <summary>
        /// Returns collection of job titles associated with specified user. See also <see cref="UserSoap"/>
        /// and <see cref="JobSoap"/>.
        /// </summary>
        /// <param name="user">user object</param>
        /// <returns>array of jobs</returns>
        public JobSoap[] getUserJobs(UserSoap user)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getUserJobs(user);
        }

        #endregion

        #region users
        
        /// <summary>
        /// Returns collection of users of specified organization including ones in temporary storage.
        /// See also <see cref="UserSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <returns>array of users</returns>
        public UserSoap[] getAllUsers(OrganizationSoap organization)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            // This includes users in temporary storage. getUsers excludes them, and getSpareUsers
            // returns only them.
            return service.getAllUsers(organization);
        }
        
        /// <summary>
        /// Returns user object by organization object and user key. Search performed among all users including ones
        /// in temporary storage. See also <see cref="OrganizationSoap"/> and <see cref="UserSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <param name="key">user key</param>
        /// <returns>user object</returns>
        public UserSoap getAllUser(OrganizationSoap organization, String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getAllUser(organization, key);
        }

        /// <summary>
        /// Returns collection of users for specified organization. Users that lie in temporary storage are not included.
        /// See also <see cref="UserSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <returns>array of users</returns>
        public UserSoap[] getUsers(OrganizationSoap organization)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getUsers(organization);
        }

        /// <summary>
        /// Returns user object by organization object and user key. Search is performed only among 
        /// users which do not lie in temporary storage. See also <see cref="OrganizationSoap"/> and
        /// <see cref="UserSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <param name="key">user key</param>
        /// <returns>user object</returns>
        public UserSoap getUser(OrganizationSoap organization, String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getUser(organization, key);
        }

        #endregion

        #region spare users

        /// <summary>
        /// Returns collection of users in temporary storage for specific organization. See also <see cref="UserSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <returns>array of users</returns>
        public UserSoap[] getSpareUsers(OrganizationSoap organization)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getSpareUsers(organization);
        }

        /// <summary>
        /// Returns user object by organization object and user key. Search is performed only among users
        /// which are in temporary storage. See also <see cref="OrganizationSoap"/>
        /// and <see cref="UserSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <param name="key">user key</param>
        /// <returns>user object</returns>
        public UserSoap getSpareUser(OrganizationSoap organization, String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getSpareUser(organization, key);
        }

        #endregion
        
        #region classificators

        /// <summary>
        /// Returns collection of classificators defined for specified organization.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <returns>array of classificators</returns>
        public ClassificatorSoap[] getClassificators(OrganizationSoap organization)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getClassificators(organization);
        }

        /// <summary>
        /// Returns classificator object by organization object and classificator key. 
        /// See also <see cref="OrganizationSoap"/> and <see cref="ClassificatorSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <param name="key">classificator key</param>
        /// <returns>classificator object</returns>
        public ClassificatorSoap getClassificator(OrganizationSoap organization, String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getClassificator(organization, key);
        }

        #endregion

        #region processes

        /// <summary>
        /// Returns collection of all processes. See also <see cref="ProcessSoap"/>.
        /// </summary>
        /// <returns>array of processes</returns>
        public ProcessSoap[] getAllProcesses()
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getAllProcesses();
        }
        
        /// <summary>
        /// Returns collection of processes defined for specific organization. See also <see cref="ProcessSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <returns>array of processes</returns>
        public ProcessSoap[] getProcesses(OrganizationSoap organization)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getProcesses(organization);
        }

        /// <summary>
        /// Returns process object by organization object and process key. 
        /// See also <see cref="OrganizationSoap"/> and <see cref="ProcessSoap"/>.
        /// </summary>
        /// <param name="organization">organization object</param>
        /// <param name="key">process key</param>
        /// <returns>process object</returns>
        public ProcessSoap getProcess(OrganizationSoap organization, String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getProcess(organization, key);
        }

        #endregion
        
        #region user processes

        /// <summary>
        /// Returns collection of processes which are connected with specified user. See also <see cref="UserSoap"/>
        /// and <see cref="ProcessSoap"/>.
        /// </summary>
        /// <param name="user">user object</param>
        /// <returns>array of processes</returns>
        public ProcessSoap[] getUserProcesses(UserSoap user)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getUserProcesses(user);
        }

        /// <summary>
        /// Returns process object by user object and process key. 
        /// See also <see cref="UserSoap"/> and <see cref="ProcessSoap"/>.
        /// </summary>
        /// <param name="user">user object</param>
        /// <param name="key">process key</param>
        /// <returns>process object</returns>
        public ProcessSoap getUserProcess(UserSoap user, String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getUserProcess(user, key);
        }
        
        #endregion
        
        #region objectdef

        /// <summary>
        /// Returns collection of verbs (Objectdef).
        /// </summary>
        /// <returns>array of verbs</returns>
        public ObjectdefSoap[] getAllObjectdefs()
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getAllObjectdefs();
        }

        /// <summary>
        /// Returns collection of verbs defined for specified process. See also <see cref="ObjectdefSoap"/>.
        /// </summary>
        /// <param name="process">process object</param>
        /// <returns>array of verbs</returns>
        public ObjectdefSoap[] getObjectdefs(ProcessSoap process)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getObjectdefs(process);
        }
        
        /// <summary>
        /// Returns object of verb by process object and verb key. 
        /// See also <see cref="ProcessSoap"/> and <see cref="ObjectdefSoap"/>.
        /// </summary>
        /// <param name="process">process object</param>
        /// <param name="key">verb key</param>
        /// <returns>verb object</returns>
        public ObjectdefSoap getObjectdef(ProcessSoap process, String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getObjectdef(process, key);
        }

        #endregion

        #region attributedef

        /// <summary>
        /// Returns collection of adjectives defined for specified verb. See also <see cref="AttributedefSoap"/>.
        /// </summary>
        /// <param name="objectdef">verb object</param>
        /// <returns>array of adjectives</returns>
        public AttributedefSoap[] getAttributedefs(ObjectdefSoap objectdef)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getAttributedefs(objectdef);
        }

        /// <summary>
        /// Returns object of adjective by verb object and adjective key. 
        /// See also <see cref="ObjectdefSoap"/> and <see cref="AttributedefSoap"/>.
        /// </summary>
        /// <param name="objectdef">verb object</param>
        /// <param name="key">adjective key</param>
        /// <returns>adjective object</returns>
        public AttributedefSoap getAttributedef(ObjectdefSoap objectdef, String key)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getAttributedef(objectdef, key);
        }

        #endregion
        
        #region objectrefXML

        /// <summary>
        /// Returns collection of nouns XML representation. See also <see cref="ObjectrefXMLSoap"/>.
        /// </summary>
        /// <param name="objectdef">verb object(objectdef)</param>
        /// <param name="attributes">collection of processing adjectives(attributedef)</param>
        /// <param name="conditions">collection of filter parameters(attribute-filter value pairs)</param>
        /// <returns>array of nouns</returns>
        public ObjectrefXMLSoap[] getObjectrefsXML(ObjectdefSoap objectdef, 
            String[] attributes, KeyValuesPairSoap[] conditions)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            return service.getObjectrefsXML(objectdef, attributes, conditions);
        }
        
        /// <summary>
        /// Returns noun XML representation. See also <see cref="ObjectrefXMLSoap"/>.
        /// </summary>
        /// <param name="id">id of noun</param>
        /// <returns> noun object XML representation</returns>
        public ObjectrefXMLSoap getObjectrefXML(int id)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            // The web method takes the id as a string, so the int is converted with ToString.
            return service.getObjectrefXML(id.ToString());
        }

        #endregion

        #region objectref

        /// <summary>
        /// Returns collection of nouns. See also <see cref="ObjectrefComplexSoap"/>.
        /// </summary>
        /// <param name="objectdef">verb object(objectdef)</param>
        /// <param name="attributes">collection of processing adjectives(attributedef)</param>
        /// <param name="conditions">collection of filter parameters(attribute-filter value pairs)</param>
        /// <param name="sort">collection of sorting parameters(attribute-comparison operator pairs)</param>
        /// <param name="limit">number of returned rows</param>
        /// <param name="offset">number of ignored rows</param>
        /// <returns>array of nouns</returns>
        public ObjectrefComplexSoap[] getObjectrefs(ObjectdefSoap objectdef,
            String[] attributes, KeyValuesPairSoap[] conditions, SortPairSoap[] sort, int? limit, int? offset)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            // Null limit or offset is forwarded as null, which leaves the paging choice to the
            // service.
            return service.getObjectrefs(objectdef, attributes, conditions, sort, limit, offset);
        }
        
        /// <summary>
        /// Returns noun object by id. See also <see cref="ObjectrefComplexSoap"/>.
        /// </summary>
        /// <param name="id">id of noun</param>
        /// <returns>noun object</returns>
        public ObjectrefComplexSoap getObjectref(int id)
        {
            EvverexAdministratorService.AdministratorService service = GetAdministratorService();
            if (service == null)
                throw new Exception(Resources.AdministratorServiceFailed);

            // The id is passed as a string here as well, in the same way as getObjectrefXML.
            return service.getObjectref(id.ToString());
        }

        #endregion

        #endregion
    }
    #endregion
}
