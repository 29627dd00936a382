/*
 * Exposes read operations of a VelmeFen.AdministratorService client to T-SQL as SQL Server CLR
 * functions, with one session per server connection. login stores a service instance that logged
 * in, plus an empty object cache, under the caller's spid. Every later service request goes
 * through srv(), which throws before login and after logout. The get functions wrap their id in a
 * request object, call the service and return its enumerable, and SQL Server calls the attribute's
 * FillRow method once per element to build typed columns. The as functions unpack Value and
 * FileConsistsSimple items into rows the same way.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Microsoft.SqlServer.Server;
using VelmeFen.EvverexAdministratorService;
using System.Collections.ObjectModel;
using System.Globalization;
using DraveNia;

/// <summary>
/// All members are static, so the three dictionaries are shared by every connection that calls into
/// the assembly and keep their contents between calls. Each SQL entry point that touches session
/// state first resolves the caller's spid and uses it as the key into that shared state.
/// </summary>
public class AdministratorFunctions
{
    //###GLOBAL###
    private const string FORMAT_DATETIME = "yyyy-MM-dd HH:mm:ss";

    //###SERVICE###
    /// <summary>
    /// The per-session dictionaries are concurrent, since every connection calls in on its own
    /// thread.
    /// </summary>
    public static readonly ConcurrentDictionary<int, VelmeFen.AdministratorService> srvs = new ConcurrentDictionary<int, VelmeFen.AdministratorService>();
    /// <summary>
    /// Holds one inner Dictionary per logged-in spid, mapping an objectref id to what getObjectref
    /// fetched for it. login creates the inner dictionary, and logout and spid() remove it. Only
    /// getObjectref reads or adds entries, so a cached entry lasts until the session ends.
    /// </summary>
    public static readonly ConcurrentDictionary<int, Dictionary<int, ObjectrefComplexSoap>> objectrefsCache = new ConcurrentDictionary<int, Dictionary<int, ObjectrefComplexSoap>>();
    /// <summary>
    /// The login time of the connection last seen with each spid. SQL Server gives the spid of a
    /// closed connection to a later one, so a new login time tells that the connection has changed.
    /// </summary>
    public static readonly ConcurrentDictionary<int, DateTime> loginTimes = new ConcurrentDictionary<int, DateTime>();

    /// <summary>
    /// Returns the session id of the calling connection, obtained through the context connection.
    /// Every per-session dictionary here is keyed by this value, so state belongs to a server
    /// connection, not to a SQL login or a single query. The state that an earlier connection with
    /// the same spid left without logout is dropped here.
    /// </summary>
    public static int spid()
    {
        // A context connection runs in the caller's own session, so @@SPID and the
        // sys.dm_exec_sessions row read below belong to the connection that invoked the function,
        // not to a new connection.
        using (SqlConnection connection = new SqlConnection("context connection=true"))
        {
            connection.Open();
            SqlCommand command = new SqlCommand("SELECT @@SPID", connection);
            int result = Convert.ToInt32(command.ExecuteScalar());
            // Once SQL Server hands a freed spid to a new connection, the spid alone cannot tell
            // the two connections apart; the pair of spid and login time can.
            command = new SqlCommand("SELECT login_time FROM sys.dm_exec_sessions WHERE session_id = @@SPID", connection);
            DateTime loginTime = Convert.ToDateTime(command.ExecuteScalar());
            // When the spid is new, GetOrAdd stores loginTime and returns it, so the comparison is
            // equal and nothing is dropped. Example: spid 57 first seen with login time A keeps A.
            // A later call from a new connection on spid 57 with login time B gets A back, A
            // differs from B, and the old session state is discarded.
            if (loginTimes.GetOrAdd(result, loginTime) != loginTime)
            {
                // Removing the old service instance and cache here is what lets login succeed on
                // the new connection. Without it, login's ContainsKey check would find the
                // previous connection's entry and throw "already initialized".
                srvs.TryRemove(result, out _);
                objectrefsCache.TryRemove(result, out _);
                // The new login time overwrites the old one only after the state is dropped, so
                // the next call from this connection finds an equal value and keeps any state it
                // creates.
                loginTimes[result] = loginTime;
            }
            connection.Close();
            // Each function that calls spid() runs this connection check as a side effect. Stale
            // state is therefore cleared on the first such call from the new connection, whichever
            // function that is.
            return result;
        }
    }
    /// <summary>
    /// Resolves the service instance for the calling connection. Because it goes through spid(), a
    /// reused spid is cleared first and then fails the ContainsKey check, so a new connection must
    /// call login before any get function works.
    /// </summary>
    public static VelmeFen.AdministratorService srv()
    {
        int index = AdministratorFunctions.spid();
        if (!AdministratorFunctions.srvs.ContainsKey(index))
            throw new Exception("Service is not initialized. Use login before");
        return AdministratorFunctions.srvs[index];
    }

    /// <summary>
    /// DataAccessKind.Read is declared because spid() queries through the context connection; a
    /// function that reads data through it has to declare that access.
    /// </summary>
    [SqlFunction(DataAccess = DataAccessKind.Read)] 
    public static SqlBoolean login(SqlString login, SqlString password)
    {
        // Resolving the spid first also clears state left by an earlier connection with the same
        // spid. As a result, only a session opened on this very connection blocks a second login.
        int index = AdministratorFunctions.spid();
        bool result;

        if (srvs.ContainsKey(index))
            throw new Exception("Service is already initialized. Use logout before");

        // A new client is created for every login attempt and is stored only if its login
        // succeeds. A failed attempt leaves no entry behind, so login can simply be called again.
        VelmeFen.AdministratorService s = new VelmeFen.AdministratorService();
        // .Value on a SQL NULL login or password throws SqlNullValueException before the client's
        // login method is reached.
        result = s.login(login.Value, password.Value);
        if (result)
        {
            // The service instance and a fresh, empty objectref cache are added together, so a
            // logged-in spid has both entries. getObjectref relies on the cache entry being
            // present when it stores a fetched object.
            AdministratorFunctions.srvs.TryAdd(index, s);
            AdministratorFunctions.objectrefsCache.TryAdd(index, new Dictionary<int, VelmeFen.EvverexAdministratorService.ObjectrefComplexSoap>());
        }
         
        // The client's boolean is passed back as is: true when a session was stored, false when
        // the client's login refused the credentials and nothing was stored.
        return result;
    }
    
    [SqlFunction(DataAccess = DataAccessKind.Read)] 
    public static SqlBoolean logout()
    {
        // Resolving the spid first means a connection that reuses an old spid sees the
        // not-initialized error here, not the earlier connection's session.
        int index = AdministratorFunctions.spid();
        bool result;

        if (!srvs.ContainsKey(index))
            throw new Exception("Service is not initialized. Use login before");

        // The client object stored by login is the one whose logout is called, so the same
        // instance that opened the session also closes it.
        VelmeFen.AdministratorService s = srvs[index];
        result = s.logout();
        
        // Both entries are removed whatever value s.logout() returns, and that value is what the
        // function hands back. After this, srv() throws until the next successful login.
        AdministratorFunctions.srvs.TryRemove(index, out _);
        AdministratorFunctions.objectrefsCache.TryRemove(index, out _);

        return result;
    }

    [SqlFunction(DataAccess = DataAccessKind.Read)] 
    public static SqlBoolean isLogined()
    {
        // Unlike srv(), this never throws. It reports false for a new connection that reuses the
        // spid of an earlier logged-in one, because spid() has already dropped that entry.
        int index = AdministratorFunctions.spid();

        return srvs.ContainsKey(index);
    }


    //###VALUE PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsStringsFillRow", TableDefinition = "value nvarchar(MAX)")]
    public static IEnumerable asStrings(Value value)
    {
        // Builds the whole table before returning; SQL Server then calls getAsStringsFillRow once
        // per element, in index order. Example: a Value with count 3 gives three rows from
        // AsString(0), AsString(1) and AsString(2), while count 0 gives an empty table. A SQL NULL
        // argument throws ArgumentNullException instead of returning no rows.
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<SqlString> result = new Collection<SqlString>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsString(i));
        return result;
    }
    /// <summary>
    /// The cast holds because asStrings adds nothing but SqlString items. The single out parameter
    /// fills the one column, value, declared in the TableDefinition.
    /// </summary>
    public static void getAsStringsFillRow(Object obj, out SqlString value)
    {
        value = (SqlString)obj;
    }

    /// <summary>
    /// Same pattern as asStrings: AsInteger(i) produces each SqlInt32 for indexes 0 to count - 1,
    /// and getAsIntegersFillRow unpacks it into the int column.
    /// </summary>
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsIntegersFillRow", TableDefinition = "value int")]
    public static IEnumerable asIntegers(Value value)
    {
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<SqlInt32> result = new Collection<SqlInt32>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsInteger(i));
        return result;
    }
    public static void getAsIntegersFillRow(Object obj, out SqlInt32 value)
    {
        value = (SqlInt32)obj;
    }

    /// <summary>
    /// Same pattern with AsDecimal(i). The TableDefinition declares the column as plain decimal,
    /// without precision or scale.
    /// </summary>
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsDecimalsFillRow", TableDefinition = "value decimal")]
    public static IEnumerable asDecimals(Value value)
    {
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<SqlDecimal> result = new Collection<SqlDecimal>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsDecimal(i));
        return result;
    }
    public static void getAsDecimalsFillRow(Object obj, out SqlDecimal value)
    {
        value = (SqlDecimal)obj;
    }

    /// <summary>
    /// Same pattern with AsDateTime(i). Items arrive already as SqlDateTime, and this method does
    /// no FORMAT_DATETIME parsing of its own.
    /// </summary>
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsDateTimesFillRow", TableDefinition = "value datetime")]
    public static IEnumerable asDateTimes(Value value)
    {
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<SqlDateTime> result = new Collection<SqlDateTime>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsDateTime(i));
        return result;
    }
    /// <summary>
    /// The cast matches what asDateTimes adds; an item of any other type would throw
    /// InvalidCastException at this point.
    /// </summary>
    public static void getAsDateTimesFillRow(Object obj, out SqlDateTime value)
    {
        value = (SqlDateTime)obj;
    }


    //###ORGANIZATION PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getOrganizationsFillRow", TableDefinition = "id int, code nvarchar(50), name nvarchar(255), shortname nvarchar(13), isdeleted int, createtime datetime, modifytime datetime")]
    public static IEnumerable getOrganizations()
    {
        // Takes no id and returns the client's organization list unchanged. Every element must be
        // an OrganizationSoap, because getOrganizationsFillRow casts each one to that type.
        return AdministratorFunctions.srv().getOrganizations();
    }
    
    /// <summary>
    /// Shares the TableDefinition and FillRow of getOrganizations, so the single object found is
    /// wrapped in a one-element List to travel the same row path.
    /// </summary>
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getOrganizationsFillRow", TableDefinition = "id int, code nvarchar(50), name nvarchar(255), shortname nvarchar(13), isdeleted int, createtime datetime, modifytime datetime")]
    public static IEnumerable getOrganization(SqlString key)
    {
        // A SQL NULL key is rejected before srv() is called, so this message appears even when the
        // connection has not logged in.
        if (key.IsNull)
            throw new Exception("Invalid key!");

        OrganizationSoap organizationSoap;

        organizationSoap = AdministratorFunctions.srv().getOrganization(key.Value);
        // The key text was passed to the client unchanged. A null result from the client makes
        // this function return null instead of a list.
        if (organizationSoap != null)
        {
            List<OrganizationSoap> result = new List<OrganizationSoap>();
            result.Add(organizationSoap);
            return result;
        }
        else
            return null;
    }
    /// <summary>
    /// SQL Server calls this for each element, and the out parameters fill the TableDefinition
    /// columns by position, not by name, so their order must match. The id field is a string, since
    /// request objects get their id from ToString, so Convert.ToInt32 turns "42" into 42 and a null
    /// string into 0, and throws FormatException for "" or "4.2".
    /// </summary>
    public static void getOrganizationsFillRow(Object obj, 
        out SqlInt32 id, 
        out SqlString code, 
        out SqlString name, 
        out SqlString shortname,
        out SqlInt32 isdeleted, 
        out SqlDateTime createtime, 
        out SqlDateTime modifytime)
    {
        OrganizationSoap organization = (OrganizationSoap)obj;

        id = Convert.ToInt32(organization.id);
        code = organization.code;
        name = organization.name;
        shortname = organization.shortname;
        isdeleted = Convert.ToInt32(organization.isdeleted);
        // An empty createtime becomes SQL NULL, while a null string would throw at .Length. Any
        // non-empty value must match FORMAT_DATETIME exactly, and the parsed DateTime is then
        // converted to SqlDateTime, which throws for values outside its range.
        if (organization.createtime.Length == 0)
            createtime = SqlDateTime.Null;
        else
            createtime = DateTime.ParseExact(organization.createtime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        // modifytime follows the same rule as createtime, so one row can have a NULL modify time
        // next to a set create time.
        if (organization.modifytime.Length == 0)
            modifytime = SqlDateTime.Null;
        else
            modifytime = DateTime.ParseExact(organization.modifytime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
    }


    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsOrganizationsFillRow", TableDefinition = "id int, code nvarchar(50), name nvarchar(255), shortname nvarchar(13)")]
    public static IEnumerable asOrganizations(Value value)
    {
        // Unpacks a Value into OrganizationSimple rows with four columns, a narrower shape than
        // getOrganizations returns: it has no isdeleted flag or timestamps. Rows follow index
        // order from 0 to count - 1, and a SQL NULL argument throws.
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<OrganizationSimple> result = new Collection<OrganizationSimple>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsOrganization(i));
        return result;
    }
    public static void getAsOrganizationsFillRow(Object obj,
        out SqlInt32 id,
        out SqlString code,
        out SqlString name,
        out SqlString shortname)
    {
        // Fields are copied without any parsing, unlike getOrganizationsFillRow, so the
        // empty-string and date-format rules do not apply on this path.
        OrganizationSimple organization = (OrganizationSimple)obj;
        id = organization.id;
        code = organization.code;
        name = organization.name;
        shortname = organization.shortname;
    }

    //###GROUP PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getGroupsFillRow", TableDefinition = "id int, oid int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024), isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getGroups(SqlInt32 organization_id)
    {
        // The organization id is checked before srv(), so a NULL argument fails with this message
        // even without a login.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        // Only id is set on the request object, and the other OrganizationSoap fields keep their
        // defaults. organization_id.ToString() gives the number as text, so 15 becomes "15".
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        return la.getGroups(organizationSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getGroupsFillRow", TableDefinition = "id int, oid int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024), isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getGroup(SqlInt32 organization_id, SqlString key)
    {
        // Checks run in order, organization id first and then key, so a call with both arguments
        // NULL reports the organization id.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");
        if (key.IsNull)
            throw new Exception("Invalid key!");

        GroupSoap groupSoap;
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        // The lookup is scoped to the organization stub and the key text. A match is wrapped in a
        // list for getGroupsFillRow, and a null result returns null.
        groupSoap = la.getGroup(organizationSoap, key.Value);
        if (groupSoap != null)
        {
            List<GroupSoap> result = new List<GroupSoap>();
            result.Add(groupSoap);
            return result;
        }
        else
            return null;
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getUsersFillRow", TableDefinition = "id int, login nvarchar(255), email nvarchar(255), firstname nvarchar(255), middlename nvarchar(255), lastname nvarchar(255), description nvarchar(1024), timezone nvarchar(255), asorganizationtz int, asinternal int, asldap int, asopenid int, islocked int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime, cellnumber nvarchar(25), cellnumber2 nvarchar(25), homenumber nvarchar(25), homenumber2 nvarchar(25), businessnumber nvarchar(25), businessnumber2 nvarchar(25), extnumber nvarchar(25), extnumber2 nvarchar(25), faxnumber nvarchar(25), faxnumber2 nvarchar(25), emailpersonal nvarchar(255), emailbusiness nvarchar(255), emailother nvarchar(255), skype nvarchar(255), skype2 nvarchar(255)")]
    public static IEnumerable getGroupUsers(SqlInt32 group_id)
    {
        // Although it sits among the group functions, this emits user rows. It shares the user
        // TableDefinition and getUsersFillRow with getAllUsers, so each element the client returns
        // must be a UserSoap.
        if (group_id.IsNull)
            throw new Exception("Invalid group id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        // The request object here is a GroupSoap carrying only the group id as text, so 8 becomes
        // "8".
        GroupSoap groupSoap = new GroupSoap();

        groupSoap.id = group_id.ToString();

        return la.getGroupUsers(groupSoap);
    }

    /// <summary>
    /// Fills the twelve group columns in declaration order. The six Convert.ToInt32 fields have no
    /// NULL mapping, so an empty or non-numeric string in any of them stops the whole query with
    /// FormatException instead of yielding a NULL cell.
    /// </summary>
    public static void getGroupsFillRow(Object obj,
        out SqlInt32 id, 
        out SqlInt32 oid, 
        out SqlString code, 
        out SqlString name, 
        out SqlString data_one, 
        out SqlString data_two, 
        out SqlString data_three, 
        out SqlInt32 isdeleted, 
        out SqlInt32 createuser, 
        out SqlInt32 modifyuser, 
        out SqlDateTime createtime, 
        out SqlDateTime modifytime)
    {
        GroupSoap group = (GroupSoap)obj;

        id = Convert.ToInt32(group.id);
        oid = Convert.ToInt32(group.oid);
        code = group.code;
        name = group.name;
        data_one = group.data_one;
        data_two = group.data_two;
        data_three = group.data_three;
        isdeleted = Convert.ToInt32(group.isdeleted);
        createuser = Convert.ToInt32(group.createuser);
        modifyuser = Convert.ToInt32(group.modifyuser);
        // Only the two timestamps map an empty string to SQL NULL. Each goes through the same
        // FORMAT_DATETIME parse as the organization rows.
        if (group.createtime.Length == 0)
            createtime = SqlDateTime.Null;
        else
            createtime = DateTime.ParseExact(group.createtime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        if (group.modifytime.Length == 0)
            modifytime = SqlDateTime.Null;
        else
            modifytime = DateTime.ParseExact(group.modifytime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsGroupsFillRow", TableDefinition = "id int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024)")]
    public static IEnumerable asGroups(Value value)
    {
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<GroupSimple> result = new Collection<GroupSimple>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsGroup(i));
        return result;
    }
    public static void getAsGroupsFillRow(Object obj,
        out SqlInt32 id,
        out SqlString code,
        out SqlString name,
        out SqlString data_one,
        out SqlString data_two,
        out SqlString data_three)
    {
        GroupSimple group = (GroupSimple)obj;
        id = group.id;
        code = group.code;
        name = group.name;
        data_one = group.data_one;
        data_two = group.data_two;
        data_three = group.data_three;
    }

    //###DEPARTMENT PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getDepartmentsFillRow", TableDefinition = "id int, oid int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024), isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getDepartments(SqlInt32 organization_id)
    {
        // Uses the same request shape as getGroups, an OrganizationSoap stub holding only the id
        // text, and returns the client's department list unchanged for getDepartmentsFillRow.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        return la.getDepartments(organizationSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getDepartmentsFillRow", TableDefinition = "id int, oid int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024), isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getDepartment(SqlInt32 organization_id, SqlString key)
    {
        // Organization id is validated before key. Both checks run before srv(), so argument
        // errors surface before any login check.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");
        if (key.IsNull)
            throw new Exception("Invalid key!");

        DepartmentSoap departmentSoap;
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        // A match is wrapped in a one-element list to share getDepartmentsFillRow, and a null
        // result from the client returns null.
        departmentSoap = la.getDepartment(organizationSoap, key.Value);
        if (departmentSoap != null)
        {
            List<DepartmentSoap> result = new List<DepartmentSoap>();
            result.Add(departmentSoap);
            return result;
        }
        else
            return null;
    }

    /// <summary>
    /// The TableDefinition lists the twelve department columns of getDepartmentsFillRow. That
    /// function and this definition have to agree column by column.
    /// </summary>
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getDepartmentsFillRow", TableDefinition = "id int, oid int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024), isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getUserDepartments(SqlInt32 user_id)
    {
        // Looks departments up by user rather than by organization: a UserSoap stub carries the
        // user id text, so 301 becomes "301".
        if (user_id.IsNull)
            throw new Exception("Invalid user id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        UserSoap userSoap = new UserSoap();

        userSoap.id = user_id.ToString();

        return la.getUserDepartments(userSoap);
    }

    /// <summary>
    /// Serves getDepartments, getDepartment and getUserDepartments, so each of them must yield
    /// DepartmentSoap elements for the cast to hold. Integer fields go through Convert.ToInt32
    /// without NULL handling.
    /// </summary>
    public static void getDepartmentsFillRow(Object obj, 
        out SqlInt32 id, 
        out SqlInt32 oid, 
        out SqlString code, 
        out SqlString name, 
        out SqlString data_one, 
        out SqlString data_two, 
        out SqlString data_three, 
        out SqlInt32 isdeleted, 
        out SqlInt32 createuser, 
        out SqlInt32 modifyuser, 
        out SqlDateTime createtime, 
        out SqlDateTime modifytime)
    {
        DepartmentSoap department = (DepartmentSoap)obj;

        id = Convert.ToInt32(department.id);
        oid = Convert.ToInt32(department.oid);
        code = department.code;
        name = department.name;
        data_one = department.data_one;
        data_two = department.data_two;
        data_three = department.data_three;
        isdeleted = Convert.ToInt32(department.isdeleted);
        createuser = Convert.ToInt32(department.createuser);
        modifyuser = Convert.ToInt32(department.modifyuser);
        // The timestamps follow the shared rule: an empty string gives NULL and anything else must
        // match FORMAT_DATETIME, or FormatException ends the query.
        if (department.createtime.Length == 0)
            createtime = SqlDateTime.Null;
        else
            createtime = DateTime.ParseExact(department.createtime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        if (department.modifytime.Length == 0)
            modifytime = SqlDateTime.Null;
        else
            modifytime = DateTime.ParseExact(department.modifytime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsDepartmentsFillRow", TableDefinition = "id int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024)")]
    public static IEnumerable asDepartments(Value value)
    {
        // Builds six-column DepartmentSimple rows without oid, isdeleted, user ids or timestamps,
        // taking AsDepartment(i) for i from 0 to count - 1.
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<DepartmentSimple> result = new Collection<DepartmentSimple>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsDepartment(i));
        return result;
    }
    public static void getAsDepartmentsFillRow(Object obj,
        out SqlInt32 id,
        out SqlString code,
        out SqlString name,
        out SqlString data_one,
        out SqlString data_two,
        out SqlString data_three)
    {
        // A plain field copy with no conversion, matching the six columns of asDepartments'
        // TableDefinition in order.
        DepartmentSimple department = (DepartmentSimple)obj;
        id = department.id;
        code = department.code;
        name = department.name;
        data_one = department.data_one;
        data_two = department.data_two;
        data_three = department.data_three;
    }

    //###JOB PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getJobsFillRow", TableDefinition = "id int, pid int, oid int, course int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024), isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getJobs(SqlInt32 organization_id)
    {
        // Same argument handling as getDepartments. The resulting elements go to getJobsFillRow,
        // which expects JobSoap objects.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        return la.getJobs(organizationSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getJobsFillRow", TableDefinition = "id int, pid int, oid int, course int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024), isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getJob(SqlInt32 organization_id, SqlString key)
    {
        // Organization id is checked first and key second, both before srv() is resolved.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");
        if (key.IsNull)
            throw new Exception("Invalid key!");

        JobSoap jobSoap;
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        jobSoap = la.getJob(organizationSoap, key.Value);
        // A match is wrapped in a list so that it shares getJobsFillRow with getJobs and
        // getUserJobs, and a null result returns null.
        if (jobSoap != null)
        {
            List<JobSoap> result = new List<JobSoap>();
            result.Add(jobSoap);
            return result;
        }
        else
            return null;
    }

    /// <summary>
    /// The TableDefinition lists the fourteen job columns of getJobsFillRow; the two have to agree
    /// column by column.
    /// </summary>
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getJobsFillRow", TableDefinition = "id int, pid int, oid int, course int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024), isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getUserJobs(SqlInt32 user_id)
    {
        // Builds a UserSoap stub from the user id text rather than an organization stub.
        if (user_id.IsNull)
            throw new Exception("Invalid user id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        UserSoap userSoap = new UserSoap();

        userSoap.id = user_id.ToString();

        return la.getUserJobs(userSoap);
    }

    /// <summary>
    /// Fills fourteen columns. Compared with the department rows it adds pid and course, which also
    /// go through Convert.ToInt32, for seven integer conversions in all with no NULL mapping.
    /// </summary>
    public static void getJobsFillRow(Object obj, 
        out SqlInt32 id, 
        out SqlInt32 pid, 
        out SqlInt32 oid, 
        out SqlInt32 course, 
        out SqlString code, 
        out SqlString name, 
        out SqlString data_one, 
        out SqlString data_two, 
        out SqlString data_three, 
        out SqlInt32 isdeleted, 
        out SqlInt32 createuser, 
        out SqlInt32 modifyuser, 
        out SqlDateTime createtime, 
        out SqlDateTime modifytime)
    {
        JobSoap job = (JobSoap)obj;

        id = Convert.ToInt32(job.id);
        pid = Convert.ToInt32(job.pid);
        oid = Convert.ToInt32(job.oid);
        course = Convert.ToInt32(job.course);
        code = job.code;
        name = job.name;
        data_one = job.data_one;
        data_two = job.data_two;
        data_three = job.data_three;
        isdeleted = Convert.ToInt32(job.isdeleted);
        createuser = Convert.ToInt32(job.createuser);
        modifyuser = Convert.ToInt32(job.modifyuser);
        // The timestamps are the only fields where an empty string becomes SQL NULL.
        if (job.createtime.Length == 0)
            createtime = SqlDateTime.Null;
        else
            createtime = DateTime.ParseExact(job.createtime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        if (job.modifytime.Length == 0)
            modifytime = SqlDateTime.Null;
        else
            modifytime = DateTime.ParseExact(job.modifytime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsJobsFillRow", TableDefinition = "id int, pid int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024)")]
    public static IEnumerable asJobs(Value value)
    {
        // Seven-column JobSimple rows that keep pid but drop oid, course and the audit fields,
        // taken from AsJob(i) in index order.
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<JobSimple> result = new Collection<JobSimple>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsJob(i));
        return result;
    }
    public static void getAsJobsFillRow(Object obj,
        out SqlInt32 id,
        out SqlInt32 pid,
        out SqlString code,
        out SqlString name,
        out SqlString data_one,
        out SqlString data_two,
        out SqlString data_three)
    {
        // Copies fields as they are; no string parsing happens here.
        JobSimple job = (JobSimple)obj;
        id = job.id;
        pid = job.pid;
        code = job.code;
        name = job.name;
        data_one = job.data_one;
        data_two = job.data_two;
        data_three = job.data_three;
    }

    //###USER PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getUsersFillRow", TableDefinition = "id int, login nvarchar(255), email nvarchar(255), firstname nvarchar(255), middlename nvarchar(255), lastname nvarchar(255), description nvarchar(1024), timezone nvarchar(255), asorganizationtz int, asinternal int, asldap int, asopenid int, islocked int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime, cellnumber nvarchar(25), cellnumber2 nvarchar(25), homenumber nvarchar(25), homenumber2 nvarchar(25), businessnumber nvarchar(25), businessnumber2 nvarchar(25), extnumber nvarchar(25), extnumber2 nvarchar(25), faxnumber nvarchar(25), faxnumber2 nvarchar(25), emailpersonal nvarchar(255), emailbusiness nvarchar(255), emailother nvarchar(255), skype nvarchar(255), skype2 nvarchar(255)")]
    public static IEnumerable getAllUsers(SqlInt32 organization_id)
    {
        // Wraps the organization id in a stub and returns the client's list for getUsersFillRow,
        // which expects UserSoap elements.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        return la.getAllUsers(organizationSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getUsersFillRow", TableDefinition = "id int, login nvarchar(255), email nvarchar(255), firstname nvarchar(255), middlename nvarchar(255), lastname nvarchar(255), description nvarchar(1024), timezone nvarchar(255), asorganizationtz int, asinternal int, asldap int, asopenid int, islocked int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime, cellnumber nvarchar(25), cellnumber2 nvarchar(25), homenumber nvarchar(25), homenumber2 nvarchar(25), businessnumber nvarchar(25), businessnumber2 nvarchar(25), extnumber nvarchar(25), extnumber2 nvarchar(25), faxnumber nvarchar(25), faxnumber2 nvarchar(25), emailpersonal nvarchar(255), emailbusiness nvarchar(255), emailother nvarchar(255), skype nvarchar(255), skype2 nvarchar(255)")]
    public static IEnumerable getAllUser(SqlInt32 organization_id, SqlString key)
    {
        // Key lookup counterpart of getAllUsers. Organization id is checked first, then key, and a
        // null result returns null instead of a list.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");
        if (key.IsNull)
            throw new Exception("Invalid key!");

        UserSoap userSoap;
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        userSoap = la.getAllUser(organizationSoap, key.Value);
        if (userSoap != null)
        {
            List<UserSoap> result = new List<UserSoap>();
            result.Add(userSoap);
            return result;
        }
        else
            return null;
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getUsersFillRow", TableDefinition = "id int, login nvarchar(255), email nvarchar(255), firstname nvarchar(255), middlename nvarchar(255), lastname nvarchar(255), description nvarchar(1024), timezone nvarchar(255), asorganizationtz int, asinternal int, asldap int, asopenid int, islocked int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime, cellnumber nvarchar(25), cellnumber2 nvarchar(25), homenumber nvarchar(25), homenumber2 nvarchar(25), businessnumber nvarchar(25), businessnumber2 nvarchar(25), extnumber nvarchar(25), extnumber2 nvarchar(25), faxnumber nvarchar(25), faxnumber2 nvarchar(25), emailpersonal nvarchar(255), emailbusiness nvarchar(255), emailother nvarchar(255), skype nvarchar(255), skype2 nvarchar(255)")]
    public static IEnumerable getUsers(SqlInt32 organization_id)
    {
        // Argument handling and row shape are identical to getAllUsers; only the client method
        // called differs.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        return la.getUsers(organizationSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getUsersFillRow", TableDefinition = "id int, login nvarchar(255), email nvarchar(255), firstname nvarchar(255), middlename nvarchar(255), lastname nvarchar(255), description nvarchar(1024), timezone nvarchar(255), asorganizationtz int, asinternal int, asldap int, asopenid int, islocked int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime, cellnumber nvarchar(25), cellnumber2 nvarchar(25), homenumber nvarchar(25), homenumber2 nvarchar(25), businessnumber nvarchar(25), businessnumber2 nvarchar(25), extnumber nvarchar(25), extnumber2 nvarchar(25), faxnumber nvarchar(25), faxnumber2 nvarchar(25), emailpersonal nvarchar(255), emailbusiness nvarchar(255), emailother nvarchar(255), skype nvarchar(255), skype2 nvarchar(255)")]
    public static IEnumerable getUser(SqlInt32 organization_id, SqlString key)
    {
        // Single-row counterpart of getUsers: the match is wrapped in a list, and a null result
        // returns null.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");
        if (key.IsNull)
            throw new Exception("Invalid key!");

        UserSoap userSoap;
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        userSoap = la.getUser(organizationSoap, key.Value);
        if (userSoap != null)
        {
            List<UserSoap> result = new List<UserSoap>();
            result.Add(userSoap);
            return result;
        }
        else
            return null;
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getUsersFillRow", TableDefinition = "id int, login nvarchar(255), email nvarchar(255), firstname nvarchar(255), middlename nvarchar(255), lastname nvarchar(255), description nvarchar(1024), timezone nvarchar(255), asorganizationtz int, asinternal int, asldap int, asopenid int, islocked int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime, cellnumber nvarchar(25), cellnumber2 nvarchar(25), homenumber nvarchar(25), homenumber2 nvarchar(25), businessnumber nvarchar(25), businessnumber2 nvarchar(25), extnumber nvarchar(25), extnumber2 nvarchar(25), faxnumber nvarchar(25), faxnumber2 nvarchar(25), emailpersonal nvarchar(255), emailbusiness nvarchar(255), emailother nvarchar(255), skype nvarchar(255), skype2 nvarchar(255)")]
    public static IEnumerable getSpareUsers(SqlInt32 organization_id)
    {
        // Same stub and row shape as getAllUsers and getUsers, with getSpareUsers as the client
        // call.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        return la.getSpareUsers(organizationSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getUsersFillRow", TableDefinition = "id int, login nvarchar(255), email nvarchar(255), firstname nvarchar(255), middlename nvarchar(255), lastname nvarchar(255), description nvarchar(1024), timezone nvarchar(255), asorganizationtz int, asinternal int, asldap int, asopenid int, islocked int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime, cellnumber nvarchar(25), cellnumber2 nvarchar(25), homenumber nvarchar(25), homenumber2 nvarchar(25), businessnumber nvarchar(25), businessnumber2 nvarchar(25), extnumber nvarchar(25), extnumber2 nvarchar(25), faxnumber nvarchar(25), faxnumber2 nvarchar(25), emailpersonal nvarchar(255), emailbusiness nvarchar(255), emailother nvarchar(255), skype nvarchar(255), skype2 nvarchar(255)")]
    public static IEnumerable getSpareUser(SqlInt32 organization_id, SqlString key)
    {
        // Single-row counterpart of getSpareUsers, with the same argument checks and the same null
        // handling.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");
        if (key.IsNull)
            throw new Exception("Invalid key!");

        UserSoap userSoap;
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        userSoap = la.getSpareUser(organizationSoap, key.Value);
        if (userSoap != null)
        {
            List<UserSoap> result = new List<UserSoap>();
            result.Add(userSoap);
            return result;
        }
        else
            return null;
    }

    /// <summary>
    /// Fills 33 columns and serves seven functions: getGroupUsers, getAllUsers, getAllUser,
    /// getUsers, getUser, getSpareUsers and getSpareUser. Columns map by position, so the out
    /// parameters fax and fax2 fill the faxnumber and faxnumber2 columns. Adding a parameter here
    /// means adding the same column at the same position in all seven TableDefinitions.
    /// </summary>
    public static void getUsersFillRow(Object obj,
        out SqlInt32 id,
        out SqlString login,
        out SqlString email,
        out SqlString firstname,
        out SqlString middlename,
        out SqlString lastname,
        out SqlString description,
        out SqlString timezone,
        out SqlInt32 asorganizationtz,
        out SqlInt32 asinternal,
        out SqlInt32 asldap,
        out SqlInt32 asopenid,
        out SqlInt32 islocked,
        out SqlInt32 isdeleted,
        out SqlInt32 createuser,
        out SqlInt32 modifyuser,
        out SqlDateTime createtime,
        out SqlDateTime modifytime,
        out SqlString cellnumber, 
        out SqlString cellnumber2, 
        out SqlString homenumber, 
        out SqlString homenumber2, 
        out SqlString businessnumber, 
        out SqlString businessnumber2, 
        out SqlString extnumber,
        out SqlString extnumber2,
        out SqlString fax,
        out SqlString fax2,
        out SqlString emailpersonal,
        out SqlString emailbusiness,
        out SqlString emailother,
        out SqlString skype,
        out SqlString skype2)
    {
        UserSoap user = (UserSoap)obj;

        // Eight integer fields go through Convert.ToInt32: id, the four as flags, islocked,
        // isdeleted and the two user ids. Any of them empty or non-numeric throws FormatException.
        id = Convert.ToInt32(user.id);
        // String fields convert implicitly to SqlString, so a null string becomes SQL NULL while
        // an empty string stays an empty string.
        login = user.login;
        email = user.email;
        firstname = user.firstname;
        middlename = user.middlename;
        lastname = user.lastname;
        description = user.description;
        timezone = user.timezone;
        asorganizationtz = Convert.ToInt32(user.asorganizationtz);
        asinternal = Convert.ToInt32(user.asinternal);
        asldap = Convert.ToInt32(user.asldap);
        asopenid = Convert.ToInt32(user.asopenid);
        islocked = Convert.ToInt32(user.islocked);
        isdeleted = Convert.ToInt32(user.isdeleted);
        createuser = Convert.ToInt32(user.createuser);
        modifyuser = Convert.ToInt32(user.modifyuser);
        // Both timestamps use the shared rule: empty gives NULL, and anything else must match
        // FORMAT_DATETIME.
        if (user.createtime.Length == 0)
            createtime = SqlDateTime.Null;
        else
            createtime = DateTime.ParseExact(user.createtime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        if (user.modifytime.Length == 0)
            modifytime = SqlDateTime.Null;
        else
            modifytime = DateTime.ParseExact(user.modifytime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        // The contact fields are copied as strings into nvarchar(25) and nvarchar(255) columns,
        // without any checks of their own.
        cellnumber = user.cellnumber;
        cellnumber2 = user.cellnumber2;
        homenumber = user.homenumber;
        homenumber2 = user.homenumber2;
        businessnumber = user.businessnumber;
        businessnumber2 = user.businessnumber2;
        extnumber = user.extnumber;
        extnumber2 = user.extnumber2;
        fax = user.fax;
        fax2 = user.fax2;
        emailpersonal = user.emailpersonal;
        emailbusiness = user.emailbusiness;
        emailother = user.emailother;
        skype = user.skype;
        skype2 = user.skype2;
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsUsersFillRow", TableDefinition = "id int, login nvarchar(255), email nvarchar(255), firstname nvarchar(255), middlename nvarchar(255), lastname nvarchar(255), description nvarchar(1024)")]
    public static IEnumerable asUsers(Value value)
    {
        // Seven-column UserSimple rows covering id, login, email, the three name parts and
        // description, taken from AsUser(i) for i from 0 to count - 1.
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<UserSimple> result = new Collection<UserSimple>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsUser(i));
        return result;
    }
    public static void getAsUsersFillRow(Object obj,
        out SqlInt32 id,
        out SqlString login,
        out SqlString email,
        out SqlString firstname,
        out SqlString middlename,
        out SqlString lastname,
        out SqlString description)
    {
        // Plain copy in the TableDefinition's column order.
        UserSimple user = (UserSimple)obj;
        id = user.id;
        login = user.login;
        email = user.email;
        firstname = user.firstname;
        middlename = user.middlename;
        lastname = user.lastname;
        description = user.description;
    }

    //###CLASSIFICATOR PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getClassificatorsFillRow", TableDefinition = "id int, pid int, oid int, course int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024), isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getClassificators(SqlInt32 organization_id)
    {
        // Organization stub with the id text, then the client's classificator list, which
        // getClassificatorsFillRow casts to ClassificatorSoap.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        return la.getClassificators(organizationSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getClassificatorsFillRow", TableDefinition = "id int, pid int, oid int, course int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024), isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getClassificator(SqlInt32 organization_id, SqlString key)
    {
        // Organization id is checked before key, and both checks come before srv().
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");
        if (key.IsNull)
            throw new Exception("Invalid key!");

        ClassificatorSoap classificatorSoap;
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        classificatorSoap = la.getClassificator(organizationSoap, key.Value);
        // A match is wrapped in a one-element list, and a null result returns null.
        if (classificatorSoap != null)
        {
            List<ClassificatorSoap> result = new List<ClassificatorSoap>();
            result.Add(classificatorSoap);
            return result;
        }
        else
            return null;
    }

    /// <summary>
    /// Has the same fourteen-column shape as getJobsFillRow but casts to ClassificatorSoap. The two
    /// methods have to be kept apart even though their columns line up.
    /// </summary>
    public static void getClassificatorsFillRow(Object obj,
        out SqlInt32 id,
        out SqlInt32 pid,
        out SqlInt32 oid,
        out SqlInt32 course,
        out SqlString code,
        out SqlString name,
        out SqlString data_one,
        out SqlString data_two,
        out SqlString data_three,
        out SqlInt32 isdeleted,
        out SqlInt32 createuser,
        out SqlInt32 modifyuser,
        out SqlDateTime createtime,
        out SqlDateTime modifytime)
    {
        ClassificatorSoap classificator = (ClassificatorSoap)obj;

        id = Convert.ToInt32(classificator.id);
        pid = Convert.ToInt32(classificator.pid);
        oid = Convert.ToInt32(classificator.oid);
        course = Convert.ToInt32(classificator.course);
        code = classificator.code;
        name = classificator.name;
        data_one = classificator.data_one;
        data_two = classificator.data_two;
        data_three = classificator.data_three;
        isdeleted = Convert.ToInt32(classificator.isdeleted);
        createuser = Convert.ToInt32(classificator.createuser);
        modifyuser = Convert.ToInt32(classificator.modifyuser);
        // Timestamps follow the shared empty-to-NULL rule; all other integer fields throw on an
        // empty string.
        if (classificator.createtime.Length == 0)
            createtime = SqlDateTime.Null;
        else
            createtime = DateTime.ParseExact(classificator.createtime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        if (classificator.modifytime.Length == 0)
            modifytime = SqlDateTime.Null;
        else
            modifytime = DateTime.ParseExact(classificator.modifytime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsClassificatorsFillRow", TableDefinition = "id int, pid int, code nvarchar(50), name nvarchar(255), data_one nvarchar(1024), data_two nvarchar(1024), data_three nvarchar(1024)")]
    public static IEnumerable asClassificators(Value value)
    {
        // Seven-column ClassificatorSimple rows with pid, taken from AsClassificator(i) in index
        // order.
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<ClassificatorSimple> result = new Collection<ClassificatorSimple>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsClassificator(i));
        return result;
    }
    public static void getAsClassificatorsFillRow(Object obj,
        out SqlInt32 id,
        out SqlInt32 pid,
        out SqlString code,
        out SqlString name,
        out SqlString data_one,
        out SqlString data_two,
        out SqlString data_three)
    {
        // Direct copy without parsing.
        ClassificatorSimple classificator = (ClassificatorSimple)obj;
        id = classificator.id;
        pid = classificator.pid;
        code = classificator.code;
        name = classificator.name;
        data_one = classificator.data_one;
        data_two = classificator.data_two;
        data_three = classificator.data_three;
    }

    //###PROCESS PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getProcessesFillRow", TableDefinition = "id int, oid int, code nvarchar(50), name nvarchar(255), purpose nvarchar(max), description nvarchar(1024), segment nvarchar(10), course int, category int, isdeleted int, ispublish int, ispublishall int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getAllProcesses()
    {
        // Unlike getProcesses, this takes no organization id and needs nothing but a logged-in
        // session.
        return AdministratorFunctions.srv().getAllProcesses();
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getProcessesFillRow", TableDefinition = "id int, oid int, code nvarchar(50), name nvarchar(255), purpose nvarchar(max), description nvarchar(1024), segment nvarchar(10), course int, category int, isdeleted int, ispublish int, ispublishall int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getProcesses(SqlInt32 organization_id)
    {
        // Organization stub carrying the id text, with rows shaped by getProcessesFillRow.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        return la.getProcesses(organizationSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getProcessesFillRow", TableDefinition = "id int, oid int, code nvarchar(50), name nvarchar(255), purpose nvarchar(max), description nvarchar(1024), segment nvarchar(10), course int, category int, isdeleted int, ispublish int, ispublishall int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getProcess(SqlInt32 organization_id, SqlString key)
    {
        // Organization id is checked before key; a match is wrapped in a list, and a null result
        // returns null.
        if (organization_id.IsNull)
            throw new Exception("Invalid organization id!");
        if (key.IsNull)
            throw new Exception("Invalid key!");

        ProcessSoap processSoap;
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        OrganizationSoap organizationSoap = new OrganizationSoap();

        organizationSoap.id = organization_id.ToString();

        processSoap = la.getProcess(organizationSoap, key.Value);
        if (processSoap != null)
        {
            List<ProcessSoap> result = new List<ProcessSoap>();
            result.Add(processSoap);
            return result;
        }
        else
            return null;
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getProcessesFillRow", TableDefinition = "id int, oid int, code nvarchar(50), name nvarchar(255), purpose nvarchar(max), description nvarchar(1024), segment nvarchar(10), course int, category int, isdeleted int, ispublish int, ispublishall int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getUserProcesses(SqlInt32 user_id)
    {
        // Builds a UserSoap stub from the user id text and returns the client's process list for
        // that user.
        if (user_id.IsNull)
            throw new Exception("Invalid user id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        UserSoap userSoap = new UserSoap();

        userSoap.id = user_id.ToString();

        return la.getUserProcesses(userSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getProcessesFillRow", TableDefinition = "id int, oid int, code nvarchar(50), name nvarchar(255), purpose nvarchar(max), description nvarchar(1024), segment nvarchar(10), course int, category int, isdeleted int, ispublish int, ispublishall int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getUserProcess(SqlInt32 user_id, SqlString key)
    {
        // User id is checked before key, and both checks run before srv().
        if (user_id.IsNull)
            throw new Exception("Invalid user id!");
        if (key.IsNull)
            throw new Exception("Invalid key!");

        ProcessSoap processSoap;
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        UserSoap userSoap = new UserSoap();

        userSoap.id = user_id.ToString();

        processSoap = la.getUserProcess(userSoap, key.Value);
        // A match is wrapped in a list so that it shares getProcessesFillRow with the list
        // functions, and a null result returns null.
        if (processSoap != null)
        {
            List<ProcessSoap> result = new List<ProcessSoap>();
            result.Add(processSoap);
            return result;
        }
        else
            return null;
    }

    /// <summary>
    /// Fills sixteen columns for four functions. The seven fields from course through modifyuser go
    /// through Convert.ToInt32 along with id and oid, and purpose goes into an nvarchar(max)
    /// column.
    /// </summary>
    public static void getProcessesFillRow(Object obj,
        out SqlInt32 id,
        out SqlInt32 oid,
        out SqlString code,
        out SqlString name,
        out SqlString purpose,
        out SqlString description,
        out SqlString segment,
        out SqlInt32 course,
        out SqlInt32 category,
        out SqlInt32 isdeleted,
        out SqlInt32 ispublish,
        out SqlInt32 ispublishall,
        out SqlInt32 createuser,
        out SqlInt32 modifyuser,
        out SqlDateTime createtime,
        out SqlDateTime modifytime)
    {
        ProcessSoap process = (ProcessSoap)obj;

        id = Convert.ToInt32(process.id);
        oid = Convert.ToInt32(process.oid);
        code = process.code;
        name = process.name;
        purpose = process.purpose;
        description = process.description;
        segment = process.segment;
        course = Convert.ToInt32(process.course);
        category = Convert.ToInt32(process.category);
        isdeleted = Convert.ToInt32(process.isdeleted);
        ispublish = Convert.ToInt32(process.ispublish);
        ispublishall = Convert.ToInt32(process.ispublishall);
        createuser = Convert.ToInt32(process.createuser);
        modifyuser = Convert.ToInt32(process.modifyuser);
        // Only the timestamps map an empty string to SQL NULL.
        if (process.createtime.Length == 0)
            createtime = SqlDateTime.Null;
        else
            createtime = DateTime.ParseExact(process.createtime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        if (process.modifytime.Length == 0)
            modifytime = SqlDateTime.Null;
        else
            modifytime = DateTime.ParseExact(process.modifytime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
    }

    //###OBJECTDEF PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getObjectdefsFillRow", TableDefinition = "id int, pid int, code nvarchar(50), name nvarchar(255), description nvarchar(1024), oninitbefore nvarchar(max), oninitafter nvarchar(max), onchangebefore nvarchar(max), onchangeafter nvarchar(max), ispublish int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getAllObjectdefs()
    {
        // Takes no argument and returns every object definition the client gives back for this
        // session.
        return AdministratorFunctions.srv().getAllObjectdefs();
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getObjectdefsFillRow", TableDefinition = "id int, pid int, code nvarchar(50), name nvarchar(255), description nvarchar(1024), oninitbefore nvarchar(max), oninitafter nvarchar(max), onchangebefore nvarchar(max), onchangeafter nvarchar(max), ispublish int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getObjectdefs(SqlInt32 process_id)
    {
        // A ProcessSoap stub carries only the process id text, so 12 becomes "12".
        if (process_id.IsNull)
            throw new Exception("Invalid process id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        ProcessSoap processSoap = new ProcessSoap();

        processSoap.id = process_id.ToString();

        return la.getObjectdefs(processSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getObjectdefsFillRow", TableDefinition = "id int, pid int, code nvarchar(50), name nvarchar(255), description nvarchar(1024), oninitbefore nvarchar(max), oninitafter nvarchar(max), onchangebefore nvarchar(max), onchangeafter nvarchar(max), ispublish int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getObjectdef(SqlInt32 process_id, SqlString key)
    {
        // Process id is checked before key; a match is wrapped in a list, and a null result
        // returns null.
        if (process_id.IsNull)
            throw new Exception("Invalid process id!");
        if (key.IsNull)
            throw new Exception("Invalid key!");

        ObjectdefSoap objectdefSoap;
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        ProcessSoap processSoap = new ProcessSoap();

        processSoap.id = process_id.ToString();

        objectdefSoap = la.getObjectdef(processSoap, key.Value);
        if (objectdefSoap != null)
        {
            List<ObjectdefSoap> result = new List<ObjectdefSoap>();
            result.Add(objectdefSoap);
            return result;
        }
        else
            return null;
    }

    /// <summary>
    /// Fills fifteen columns. The four on-fields are copied unchanged into nvarchar(max) columns,
    /// and six fields go through Convert.ToInt32.
    /// </summary>
    public static void getObjectdefsFillRow(Object obj,
        out SqlInt32 id,
        out SqlInt32 pid,
        out SqlString code,
        out SqlString name,
        out SqlString description,
        out SqlString oninitbefore,
        out SqlString oninitafter,
        out SqlString onchangebefore,
        out SqlString onchangeafter,
        out SqlInt32 ispublish,
        out SqlInt32 isdeleted,
        out SqlInt32 createuser,
        out SqlInt32 modifyuser,
        out SqlDateTime createtime,
        out SqlDateTime modifytime)
    {
        ObjectdefSoap objectdef = (ObjectdefSoap)obj;

        id = Convert.ToInt32(objectdef.id);
        pid = Convert.ToInt32(objectdef.pid);
        code = objectdef.code;
        name = objectdef.name;
        description = objectdef.description;
        oninitbefore = objectdef.oninitbefore;
        oninitafter = objectdef.oninitafter;
        onchangebefore = objectdef.onchangebefore;
        onchangeafter = objectdef.onchangeafter;
        ispublish = Convert.ToInt32(objectdef.ispublish);
        isdeleted = Convert.ToInt32(objectdef.isdeleted);
        createuser = Convert.ToInt32(objectdef.createuser);
        modifyuser = Convert.ToInt32(objectdef.modifyuser);
        // Timestamps use the shared FORMAT_DATETIME rule with empty-to-NULL.
        if (objectdef.createtime.Length == 0)
            createtime = SqlDateTime.Null;
        else
            createtime = DateTime.ParseExact(objectdef.createtime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        if (objectdef.modifytime.Length == 0)
            modifytime = SqlDateTime.Null;
        else
            modifytime = DateTime.ParseExact(objectdef.modifytime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
    }

    //###ATTRIBUTEDEF PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAttributedefsFillRow", TableDefinition = "id int, objid int, vid int, code nvarchar(50), name nvarchar(255), hint nvarchar(max), format1 nvarchar(1024), format2 nvarchar(50), format3 nvarchar(50), type int, showstyle int, ishistorical int, isrequired int, islist int, ismultiple int, isdeleted int, course int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getAttributedefs(SqlInt32 objectdef_id)
    {
        // An ObjectdefSoap stub carries only the object definition id text to the client.
        if (objectdef_id.IsNull)
            throw new Exception("Invalid object definition id!");

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        ObjectdefSoap objectdefSoap = new ObjectdefSoap();

        objectdefSoap.id = objectdef_id.ToString();

        return la.getAttributedefs(objectdefSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAttributedefsFillRow", TableDefinition = "id int, objid int, vid int, code nvarchar(50), name nvarchar(255), hint nvarchar(max), format1 nvarchar(1024), format2 nvarchar(50), format3 nvarchar(50), type int, showstyle int, ishistorical int, isrequired int, islist int, ismultiple int, isdeleted int, course int, createuser int, modifyuser int, createtime datetime, modifytime datetime")]
    public static IEnumerable getAttributedef(SqlInt32 objectdef_id, SqlString key)
    {
        // Objectdef id is checked before key; a match is wrapped in a list, and a null result
        // returns null.
        if (objectdef_id.IsNull)
            throw new Exception("Invalid object definition id!");
        if (key.IsNull)
            throw new Exception("Invalid key!");

        AttributedefSoap attributedefSoap;
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        ObjectdefSoap objectdefSoap = new ObjectdefSoap();

        objectdefSoap.id = objectdef_id.ToString();

        attributedefSoap = la.getAttributedef(objectdefSoap, key.Value);
        if (attributedefSoap != null)
        {
            List<AttributedefSoap> result = new List<AttributedefSoap>();
            result.Add(attributedefSoap);
            return result;
        }
        else
            return null;
    }

    /// <summary>
    /// Fills twenty-one columns with thirteen Convert.ToInt32 conversions and none of them mapped
    /// to NULL. hint goes into nvarchar(max), and format1 to format3 are copied unchanged.
    /// </summary>
    public static void getAttributedefsFillRow(Object obj,
        out SqlInt32 id,
        out SqlInt32 objid,
        out SqlInt32 vid,
        out SqlString code,
        out SqlString name,
        out SqlString hint,
        out SqlString format1,
        out SqlString format2,
        out SqlString format3,
        out SqlInt32 type,
        out SqlInt32 showstyle,
        out SqlInt32 ishistorical,
        out SqlInt32 isrequired,
        out SqlInt32 islist,
        out SqlInt32 ismultiple,
        out SqlInt32 isdeleted,
        out SqlInt32 course,
        out SqlInt32 createuser,
        out SqlInt32 modifyuser,
        out SqlDateTime createtime,
        out SqlDateTime modifytime)
    {
        AttributedefSoap attributedef = (AttributedefSoap)obj;

        id = Convert.ToInt32(attributedef.id);
        objid = Convert.ToInt32(attributedef.objid);
        vid = Convert.ToInt32(attributedef.vid);
        code = attributedef.code;
        name = attributedef.name;
        hint = attributedef.hint;
        format1 = attributedef.format1;
        format2 = attributedef.format2;
        format3 = attributedef.format3;
        type = Convert.ToInt32(attributedef.type);
        showstyle = Convert.ToInt32(attributedef.showstyle);
        ishistorical = Convert.ToInt32(attributedef.ishistorical);
        isrequired = Convert.ToInt32(attributedef.isrequired);
        islist = Convert.ToInt32(attributedef.islist);
        ismultiple = Convert.ToInt32(attributedef.ismultiple);
        isdeleted = Convert.ToInt32(attributedef.isdeleted);
        course = Convert.ToInt32(attributedef.course);
        createuser = Convert.ToInt32(attributedef.createuser);
        modifyuser = Convert.ToInt32(attributedef.modifyuser);
        // The timestamps are the only fields here where an empty string becomes SQL NULL.
        if (attributedef.createtime.Length == 0)
            createtime = SqlDateTime.Null;
        else
            createtime = DateTime.ParseExact(attributedef.createtime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        if (attributedef.modifytime.Length == 0)
            modifytime = SqlDateTime.Null;
        else
            modifytime = DateTime.ParseExact(attributedef.modifytime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
    }

    //###OBJECTREF PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getObjectrefsXMLFillRow", TableDefinition = "id int, defid int, description nvarchar(1024), flags int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime, attributerefs xml, status xml, permission int")]
    public static IEnumerable getObjectrefsXML(SqlInt32 objectdef_id, SqlXml attributerefs, SqlXml conditions)
    {
        // Expects attributerefs shaped like
        // <attributerefs><item>a</item><item>b</item></attributerefs>, which gives the names "a"
        // and "b". It expects conditions like
        // <conditions><item><key>k</key><values><item>1</item><item>2</item></values></item></conditions>,
        // which gives one pair with key "k" and values "1" and "2".
        if (objectdef_id.IsNull)
            throw new Exception("Invalid object definition id!");

        String[] attributerefsSoap;
        KeyValuesPairSoap[] conditionsSoap;

        List<string> arrName = new List<string>();
        // A SQL NULL attributerefs sends an empty name array instead of failing.
        if (!attributerefs.IsNull)
        {
            XmlReader reader = attributerefs.CreateReader();
            // MoveToContent skips any declaration or comments and stops on the root element. The
            // root's name must equal "attributerefs" exactly, case included.
            reader.MoveToContent();
            if (reader.Name != "attributerefs")
                throw new Exception("Node <attributerefs> not found!");
            // ReadStartElement steps past the root start tag, and the next node must be an <item>.
            // A root with no children, or with a different first child, throws.
            reader.ReadStartElement();
            if (reader.Name != "item")
                throw new Exception("Node <item> not found!");

            do
            {
                // ReadString collects the text of the current item, and ReadToNextSibling moves to
                // the next <item> at the same level, skipping siblings with other names.
                arrName.Add(reader.ReadString());
            }
            while (reader.ReadToNextSibling("item"));
        }
        attributerefsSoap = arrName.ToArray();


        List<KeyValuesPairSoap> arrConditions = new List<KeyValuesPairSoap>();
        // A SQL NULL conditions argument sends an empty condition array.
        if (!conditions.IsNull)
        {
            String key;
            // The values list is reused for every condition and cleared each time. Sharing it is
            // safe because values.ToArray() copies the current contents into the pair.
            List<string> values = new List<string>();

            XmlReader reader = conditions.CreateReader();
            reader.MoveToContent();
            if (reader.Name != "conditions")
                throw new Exception("Node <conditions> not found!");
            reader.ReadStartElement();
            if (reader.Name != "item")
                throw new Exception("Node <item> not found!");

            do
            {
                // ReadSubtree confines the reads for key, values and items to the current
                // condition, so a missing element there cannot match one in the next condition.
                XmlReader sub = reader.ReadSubtree();

                // The first <key> below the item is taken, in document order, and its text becomes
                // the condition key.
                if (!sub.ReadToDescendant("key"))
                    throw new Exception("Node <key> not found!");
                key = sub.ReadString();
                // The <values> element has to come after <key>, since ReadToFollowing only
                // searches forward from the key.
                if (!sub.ReadToFollowing("values"))
                    throw new Exception("Node <values> for key '" + key + "' not found!");

                values.Clear();
                // A <values> element with no <item> children adds no value.
                if (sub.ReadToFollowing("item"))
                {
                    do
                    {
                        // Each inner <item> text becomes one value; ReadToNextSibling keeps to the
                        // children of <values>.
                        values.Add(sub.ReadString());
                    }
                    while (sub.ReadToNextSibling("item"));
                }
                // Closing the subtree reader leaves the outer reader on the end tag of the current
                // condition item. That lets ReadToNextSibling move on to the next condition.
                sub.Close();

                KeyValuesPairSoap keyValuesPair = new KeyValuesPairSoap();
                keyValuesPair.key = key;
                keyValuesPair.values = values.ToArray();
                arrConditions.Add(keyValuesPair);
            }
            while (reader.ReadToNextSibling("item"));
        }
        conditionsSoap = arrConditions.ToArray();


        // The service is resolved only after both XML arguments have been parsed, so malformed XML
        // reports its own error even without a login.
        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        ObjectdefSoap objectdefSoap = new ObjectdefSoap();

        objectdefSoap.id = objectdef_id.ToString();

        return la.getObjectrefsXML(objectdefSoap, attributerefsSoap, conditionsSoap);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getObjectrefsXMLFillRow", TableDefinition = "id int, defid int, description nvarchar(1024), flags int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime, attributerefs xml, status xml, permission int")]
    public static IEnumerable getObjectrefXML(SqlInt32 objectref_id)
    {
        // Passes the integer id straight to the client instead of building a stub. This path does
        // not use or fill objectrefsCache.
        if (objectref_id.IsNull)
            throw new Exception("Invalid object reference id!");

        ObjectrefXMLSoap objectrefXMLSoap;

        objectrefXMLSoap = AdministratorFunctions.srv().getObjectrefXML(objectref_id.Value);
        if (objectrefXMLSoap != null)
        {
            List<ObjectrefXMLSoap> result = new List<ObjectrefXMLSoap>();
            result.Add(objectrefXMLSoap);
            return result;
        }
        else
            return null;
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getObjectrefsFillRow", TableDefinition = "id int, defid int, description nvarchar(1024), flags int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime, attributerefs AttributerefsSimple, status StatusSimple, permission int")]
    public static IEnumerable getObjectrefs(SqlInt32 objectdef_id, Attributes attributerefs, KeyValuesPairs conditions)
    {
        // Takes its attribute list and conditions as user-defined types rather than XML and emits
        // UDT columns through getObjectrefsFillRow. Unlike getObjectref, it bypasses
        // objectrefsCache.
        if (objectdef_id.IsNull)
            throw new Exception("Invalid object definition id!");

        // An empty sort array is sent on every call, so a SQL caller has no way to pick an order
        // through this function.
        SortPairSoap[] sortsSoap = new SortPairSoap[0];

        VelmeFen.AdministratorService la = AdministratorFunctions.srv();
        ObjectdefSoap objectdefSoap = new ObjectdefSoap();

        objectdefSoap.id = objectdef_id.ToString();

        return la.getObjectrefs(objectdefSoap, attributerefs.ToArray(), conditions.ToArray(), sortsSoap, null, null);
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getObjectrefsFillRow", TableDefinition = "id int, defid int, description nvarchar(1024), flags int, isdeleted int, createuser int, modifyuser int, createtime datetime, modifytime datetime, attributerefs AttributerefsSimple, status StatusSimple, permission int")]
    public static IEnumerable getObjectref(SqlInt32 objectref_id)
    {
        if (objectref_id.IsNull)
            throw new Exception("Invalid object reference id!");

        // Resolving the spid first also drops a cache left by an earlier connection on the same
        // spid, so a hit here always belongs to this connection's session.
        int spid = AdministratorFunctions.spid();
        ObjectrefComplexSoap objectrefComplexSoap;

        // When the spid has no cache entry there is no login, and the else branch's srv() throws.
        // Example: the first call for id 10 asks the client and stores the result; a second call
        // for id 10 returns the stored object without asking again until logout or a new
        // connection.
        if (objectrefsCache.ContainsKey(spid) && objectrefsCache[spid].ContainsKey(objectref_id.Value))
        {
            objectrefComplexSoap = objectrefsCache[spid][objectref_id.Value];
        }
        else
        {
            // The result is stored even when it is null, so a later call for the same id also
            // returns null without calling the client.
            objectrefComplexSoap = AdministratorFunctions.srv().getObjectref(objectref_id.Value);
            if (objectrefsCache.ContainsKey(spid))
                objectrefsCache[spid].Add(objectref_id.Value, objectrefComplexSoap);
        }

        // A found object is wrapped in a one-element list for getObjectrefsFillRow, and otherwise
        // null is returned.
        if (objectrefComplexSoap != null)
        {
            List<ObjectrefComplexSoap> result = new List<ObjectrefComplexSoap>();
            result.Add(objectrefComplexSoap);
            return result;
        }
        else
            return null;
    }
    
    /// <summary>
    /// Fills twelve columns, two of which are UDTs. Unlike the other integer fields, flags maps an
    /// empty string to SQL NULL.
    /// </summary>
    public static void getObjectrefsFillRow(Object obj,
        out SqlInt32 id,
        out SqlInt32 defid,
        out SqlString description,
        out SqlInt32 flags,
        out SqlInt32 isdeleted,
        out SqlInt32 createuser,
        out SqlInt32 modifyuser,
        out SqlDateTime createtime,
        out SqlDateTime modifytime,
        out AttributerefsSimple attributerefs,
        out StatusSimple status,
        out SqlInt32 permission)
    {
        ObjectrefComplexSoap objectref = (ObjectrefComplexSoap)obj;

        id = Convert.ToInt32(objectref.id);
        defid = Convert.ToInt32(objectref.defid);
        description = objectref.description;
        // Example: flags "" becomes NULL and "3" becomes 3, while an empty isdeleted below would
        // throw FormatException.
        if (objectref.flags.Length == 0)
            flags = SqlInt32.Null;
        else
            flags = Convert.ToInt32(objectref.flags);
        isdeleted = Convert.ToInt32(objectref.isdeleted);
        createuser = Convert.ToInt32(objectref.createuser);
        modifyuser = Convert.ToInt32(objectref.modifyuser);
        if (objectref.createtime.Length == 0)
            createtime = SqlDateTime.Null;
        else
            createtime = DateTime.ParseExact(objectref.createtime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        if (objectref.modifytime.Length == 0)
            modifytime = SqlDateTime.Null;
        else
            modifytime = DateTime.ParseExact(objectref.modifytime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);

        // The attributerefs and status fields are handed to the AttributerefsSimple and
        // StatusSimple constructors to become the UDT column values.
        attributerefs = new AttributerefsSimple(objectref.attributerefs);
        status = new StatusSimple(objectref.status);
        permission = Convert.ToInt32(objectref.permission);
    }

    /// <summary>
    /// Same columns as getObjectrefsFillRow, except that attributerefs and status are xml columns
    /// built from strings instead of UDTs.
    /// </summary>
    public static void getObjectrefsXMLFillRow(Object obj, 
        out SqlInt32 id, 
        out SqlInt32 defid, 
        out SqlString description, 
        out SqlInt32 flags,
        out SqlInt32 isdeleted,
        out SqlInt32 createuser,
        out SqlInt32 modifyuser,
        out SqlDateTime createtime,
        out SqlDateTime modifytime,
        out SqlXml attributerefs,
        out SqlXml status,
        out SqlInt32 permission)
    {
        ObjectrefXMLSoap objectref = (ObjectrefXMLSoap)obj;

        id = Convert.ToInt32(objectref.id);
        defid = Convert.ToInt32(objectref.defid);
        description = objectref.description;
        if (objectref.flags.Length == 0)
            flags = SqlInt32.Null;
        else
            flags = Convert.ToInt32(objectref.flags);
        isdeleted = Convert.ToInt32(objectref.isdeleted);
        createuser = Convert.ToInt32(objectref.createuser);
        modifyuser = Convert.ToInt32(objectref.modifyuser);
        if (objectref.createtime.Length == 0)
            createtime = SqlDateTime.Null;
        else
            createtime = DateTime.ParseExact(objectref.createtime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);
        if (objectref.modifytime.Length == 0)
            modifytime = SqlDateTime.Null;
        else
            modifytime = DateTime.ParseExact(objectref.modifytime, FORMAT_DATETIME, System.Globalization.CultureInfo.InvariantCulture);

        // Calling ToString on the string returns it unchanged, so a null string throws
        // NullReferenceException here. An empty string becomes SQL NULL; anything else is encoded
        // as UTF-8 and handed to SqlXml as a stream.
        if (objectref.attributerefs.ToString().Length == 0)
            attributerefs = SqlXml.Null;
        else
        {
            MemoryStream xmlStream = new MemoryStream(Encoding.UTF8.GetBytes(objectref.attributerefs));
            attributerefs = new SqlXml(xmlStream);
        }

        // status follows the same rule: empty gives NULL, and otherwise its UTF-8 bytes feed a new
        // SqlXml.
        if (objectref.status.ToString().Length == 0)
            status = SqlXml.Null;
        else
        {
            MemoryStream xmlStream = new MemoryStream(Encoding.UTF8.GetBytes(objectref.status));
            status = new SqlXml(xmlStream);
        }
        // permission has no empty-string mapping and goes straight through Convert.ToInt32.
        permission = Convert.ToInt32(objectref.permission);
    }
    
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsObjectrefsFillRow", TableDefinition = "id int, pid int, defid int, description nvarchar(1024), flags int")]
    public static IEnumerable asObjectrefs(Value value)
    {
        // Five-column ObjectrefSimple rows with pid and flags, taken from AsObjectref(i) for i
        // from 0 to count - 1.
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<ObjectrefSimple> result = new Collection<ObjectrefSimple>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsObjectref(i));
        return result;
    }

    public static void getAsObjectrefsFillRow(Object obj,
        out SqlInt32 id,
        out SqlInt32 pid,
        out SqlInt32 defid,
        out SqlString description,
        out SqlInt32 flags)
    {
        // Direct copy; the flags column is filled as is, without the empty-string check of
        // getObjectrefsFillRow.
        ObjectrefSimple objectref = (ObjectrefSimple)obj;
        id = objectref.id;
        pid = objectref.pid;
        defid = objectref.defid;
        description = objectref.description;
        flags = objectref.flags;
    }

    //###FILE PART###
    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsFilesFillRow", TableDefinition = "id int, vid int, nowname nvarchar(1024), revcode nvarchar(1024), revname nvarchar(1024), revdata nvarchar(1024), isdeleted int, size int, consist FileConsistsSimple")]
    public static IEnumerable asFiles(Value value)
    {
        // Nine-column FileSimple rows whose last column, consist, is a FileConsistsSimple UDT.
        // That value can be passed on to asFileConsists to expand it into rows.
        if (value.IsNull)
            throw new ArgumentNullException("value");

        Collection<FileSimple> result = new Collection<FileSimple>();
        for (int i = 0; i < value.count; i++)
            result.Add(value.AsFile(i));
        return result;
    }
    public static void getAsFilesFillRow(Object obj,
        out SqlInt32 id,
        out SqlInt32 vid,
        out SqlString nowname,
        out SqlString revcode,
        out SqlString revname,
        out SqlString revdata,
        out SqlInt32 isdeleted,
        out SqlInt32 size,
        out FileConsistsSimple consist)
    {
        FileSimple file = (FileSimple)obj;
        id = file.id;
        vid = file.vid;
        nowname = file.nowname;
        revcode = file.revcode;
        revname = file.revname;
        revdata = file.revdata;
        isdeleted = file.isdeleted;
        size = file.size;
        // consist is passed through as the UDT instance itself, not flattened, so one file row
        // holds its whole consist collection.
        consist = file.consist;
    }

    [SqlFunction(DataAccess = DataAccessKind.Read, FillRowMethodName = "getAsFileConsistsFillRow", TableDefinition = "id int, name nvarchar(1024), revcode nvarchar(1024), revname nvarchar(1024), revdata nvarchar(1024)")]
    public static IEnumerable asFileConsists(FileConsistsSimple consist)
    {
        // Expands a FileConsistsSimple into one row per item, using Item(i) for i from 0 to count
        // - 1. A SQL NULL argument throws ArgumentNullException, while count 0 gives an empty
        // table.
        if (consist.IsNull)
            throw new ArgumentNullException("consist");

        Collection<FileConsistSimple> result = new Collection<FileConsistSimple>();
        for (int i = 0; i < consist.count; i++)
            result.Add(consist.Item(i));
        return result;
    }
    public static void getAsFileConsistsFillRow(Object obj,
        out SqlInt32 id,
        out SqlString name,
        out SqlString revcode,
        out SqlString revname,
        out SqlString revdata)
    {
        // Copies the five FileConsistSimple fields in the column order of the TableDefinition.
        FileConsistSimple consist = (FileConsistSimple)obj;
        id = consist.id;
        name = consist.name;
        revcode = consist.revcode;
        revname = consist.revname;
        revdata = consist.revdata;
    }
}
