/*
 * Runs DraveNia's SQL functions through Host.Call as SQL Server would, with Host.Spid and
 * Host.LoginTime giving the caller's connection that SqlCommand.ExecuteScalar reports to DraveNia.
 * xUnit builds a new instance for each test, so the constructor signs connection 51 in before
 * every test and Dispose signs it out afterwards. Table-valued results are cast to Table and read
 * by row index and column name. Column turns one column into the host's printed text, so expected
 * values are compared as ordered string arrays.
 */
using System;
using System.Data.SqlTypes;
using System.Linq;
using DraveNia;
using SqlServerStub;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The SQL jobs D1–D12: DraveNia's functions run by the SQL Server stand-in, signed in on
    /// connection 51, against the replacement.
    /// </summary>
    public class DraveNiaTests : IDisposable
    {
        /// <summary>
        /// The message that every session-bound function throws when the connection in Host.Spid
        /// has no session; the D1 tests expect it from getOrganizations, logout and getObjectref.
        /// </summary>
        const string NotInitialized = "Service is not initialized. Use login before";

        /// <summary>
        /// Replacement.Start has an empty body; calling it only forces Replacement's static
        /// constructor to start the service and set the URL, which runs once per test run.
        /// </summary>
        public DraveNiaTests()
        {
            Replacement.Start();
            // Spid is static host state shared by all tests, so it is set back to 51 here even if
            // an earlier test left another connection current.
            Host.Spid = 51;
            Assert.True(((SqlBoolean)Host.Call("login", "admin", "secret")).Value);
        }

        public void Dispose()
        {
            // isLogined and logout act on the connection in Host.Spid, so that connection is fixed
            // first. The check matters because logout on a connection that is not signed in throws
            // NotInitialized, and some tests, such as D1_SignInIsPerConnection, end signed out.
            Host.Spid = 51;
            if (((SqlBoolean)Host.Call("isLogined")).Value)
                Host.Call("logout");
        }

        /// <summary>
        /// The text of one column of a table function's rows, as the host prints it.
        /// </summary>
        internal static string[] Column(object table, string column)
        {
            // rows.rows.Count gives the row count. Host.Text prints each cell as the host would,
            // so an integer id 3 becomes "3" and the null status at getObjectref(3) becomes
            // "NULL".
            Table rows = (Table)table;
            return Enumerable.Range(0, rows.rows.Count).Select(i => Host.Text(rows[i, column])).ToArray();
        }

        [Fact]
        public void D1_SignInIsPerConnection()
        {
            // A second login on a connection that already has a session is refused with its own
            // message; the existing session is not replaced.
            Assert.Equal("Service is already initialized. Use logout before", Assert.Throws<Exception>(() => Host.Call("login", "admin", "secret")).Message);
            // With 52 current, the host answers SELECT @@SPID with 52, which has no session.
            // isLogined just returns false, while getOrganizations, and even logout, throw
            // NotInitialized.
            Host.Spid = 52;
            Assert.False(((SqlBoolean)Host.Call("isLogined")).Value);
            Assert.Equal(NotInitialized, Assert.Throws<Exception>(() => Host.Call("getOrganizations")).Message);
            Assert.Equal(NotInitialized, Assert.Throws<Exception>(() => Host.Call("logout")).Message);
            // Back on 51, the original session is still intact. logout returns true, and isLogined
            // then reports false, which is why Dispose's check is needed.
            Host.Spid = 51;
            Assert.True(((SqlBoolean)Host.Call("logout")).Value);
            Assert.False(((SqlBoolean)Host.Call("isLogined")).Value);
        }

        [Fact]
        public void D1_ALaterConnectionWithTheSameIdIsNotSignedIn()
        {
            Host.Call("getObjectref", 1);
            // Moving LoginTime on by one minute makes the login_time query return a different time
            // for the same id 51. DraveNia then treats this as a new connection, not signed in, as
            // it does when SQL Server reuses an id.
            Host.LoginTime = Host.LoginTime.AddMinutes(1);
            Assert.False(((SqlBoolean)Host.Call("isLogined")).Value);
            Assert.Equal(NotInitialized, Assert.Throws<Exception>(() => Host.Call("getObjectref", 1)).Message);
            // A fresh login on the new connection succeeds, and it leaves a session that Dispose
            // can sign out.
            Assert.True(((SqlBoolean)Host.Call("login", "admin", "secret")).Value);
        }

        [Fact]
        public void D2_Organizations()
        {
            // Column keeps row order, so this also fixes the order in which organizations are
            // listed.
            Assert.Equal(new[] { "acme", "globex" }, Column(Host.Call("getOrganizations"), "code"));
            Table globex = (Table)Host.Call("getOrganization", "globex");
            // isdeleted prints as "1". modifytime is a SqlDateTime that is set for the second
            // organization and SQL null for the first. An unknown key yields an empty table, not
            // an exception.
            Assert.Equal("1", globex[0, "isdeleted"].ToString());
            Assert.Equal(new DateTime(2022, 2, 2, 10, 30, 0), ((SqlDateTime)globex[0, "modifytime"]).Value);
            Assert.True(((SqlDateTime)((Table)Host.Call("getOrganization", "acme"))[0, "modifytime"]).IsNull);
            Assert.Empty(((Table)Host.Call("getOrganization", "none")).rows);
        }

        [Theory]
        [InlineData("getOrganization", null, null, "Invalid key!")]
        [InlineData("getGroups", null, null, "Invalid organization id!")]
        [InlineData("getGroup", 1, null, "Invalid key!")]
        [InlineData("getUserDepartments", null, null, "Invalid user id!")]
        [InlineData("getObjectdefs", null, null, "Invalid process id!")]
        [InlineData("getAttributedef", null, "customer", "Invalid object definition id!")]
        [InlineData("getObjectref", null, null, "Invalid object reference id!")]
        public void NullIdOrKeyThrowsItsMessage(string function, object first, object second, string message)
        {
            // getGroup and getAttributedef take an id and a key. The null goes in the key position
            // for getGroup (1, null) and in the id position for getAttributedef (null,
            // "customer"). Every other function here takes a single argument.
            object[] arguments = function == "getGroup" || function == "getAttributedef" ? new[] { first, second } : new[] { first };
            Assert.Equal(message, Assert.Throws<Exception>(() => Host.Call(function, arguments)).Message);
        }

        [Fact]
        public void D3_Groups()
        {
            // Arguments are numeric ids from the replacement's directory; the staff group lives in
            // organization 2, so it is looked up with id 2.
            Assert.Equal(new[] { "admins" }, Column(Host.Call("getGroups", 1), "code"));
            Assert.Equal(new[] { "Staff" }, Column(Host.Call("getGroup", 2, "staff"), "name"));
            Assert.Equal(new[] { "admin", "bob" }, Column(Host.Call("getGroupUsers", 1), "login"));
        }

        [Fact]
        public void D4_Departments()
        {
            Assert.Equal(new[] { "sales" }, Column(Host.Call("getDepartments", 1), "code"));
            Assert.Equal(new[] { "floor 2" }, Column(Host.Call("getDepartment", 1, "sales"), "data_one"));
            Assert.Equal(new[] { "3" }, Column(Host.Call("getUserDepartments", 2), "id"));
        }

        [Fact]
        public void D5_JobTitles()
        {
            Assert.Equal(new[] { "manager" }, Column(Host.Call("getJobs", 1), "code"));
            Assert.Equal(new[] { "2" }, Column(Host.Call("getJob", 1, "manager"), "course"));
            Assert.Equal(new[] { "manager" }, Column(Host.Call("getUserJobs", 2), "code"));
        }

        [Fact]
        public void D6_Users()
        {
            // getAllUsers lists all three users. getUsers leaves out the third one, which is
            // locked (islocked 1). getSpareUsers lists only that one, and getUser on it returns an
            // empty table while getSpareUser finds id 3.
            Assert.Equal(new[] { "admin", "bob", "carol" }, Column(Host.Call("getAllUsers", 1), "login"));
            Assert.Equal(new[] { "admin", "bob" }, Column(Host.Call("getUsers", 1), "login"));
            Assert.Equal(new[] { "carol" }, Column(Host.Call("getSpareUsers", 1), "login"));
            Assert.Equal(new[] { "1" }, Column(Host.Call("getAllUser", 1, "carol"), "islocked"));
            Assert.Empty(((Table)Host.Call("getUser", 1, "carol")).rows);
            Assert.Equal(new[] { "3" }, Column(Host.Call("getSpareUser", 1, "carol"), "id"));
            Table admin = (Table)Host.Call("getUser", 1, "admin");
            Assert.Equal("+1 555 0199", admin[0, "faxnumber"].ToString());
            Assert.Equal("anna2", admin[0, "skype2"].ToString());
        }

        [Fact]
        public void D7_Classificators()
        {
            Assert.Equal(new[] { "north" }, Column(Host.Call("getClassificators", 1), "code"));
            Assert.Equal(new[] { "North region" }, Column(Host.Call("getClassificator", 1, "north"), "name"));
        }

        [Fact]
        public void D8_Processes()
        {
            // getAllProcesses takes no organization and lists both processes; getProcesses(2)
            // limits the list to organization 2.
            Assert.Equal(new[] { "orders", "hiring" }, Column(Host.Call("getAllProcesses"), "code"));
            Assert.Equal(new[] { "hiring" }, Column(Host.Call("getProcesses", 2), "code"));
            Assert.Equal(new[] { "3" }, Column(Host.Call("getProcess", 1, "orders"), "course"));
            Assert.Equal(new[] { "orders" }, Column(Host.Call("getUserProcesses", 1), "code"));
            Assert.Equal(new[] { "sales" }, Column(Host.Call("getUserProcess", 1, "orders"), "segment"));
        }

        [Fact]
        public void D9_Objectdefs()
        {
            Assert.Equal(new[] { "order", "candidate" }, Column(Host.Call("getAllObjectdefs"), "code"));
            // getObjectdefs takes a process id; process 7 is hiring, as V8 shows, and its
            // definition is candidate.
            Assert.Equal(new[] { "candidate" }, Column(Host.Call("getObjectdefs", 7), "code"));
            Assert.Equal(new[] { "8" }, Column(Host.Call("getObjectdef", 6, "order"), "id"));
        }

        [Fact]
        public void D10_Attributedefs()
        {
            Assert.Equal(new[] { "customer", "note" }, Column(Host.Call("getAttributedefs", 8), "code"));
            Assert.Equal(new[] { "1" }, Column(Host.Call("getAttributedef", 8, "note"), "type"));
        }

        [Fact]
        public void D11_ObjectrefsAsXml()
        {
            // Attribute codes are passed as XML items under an attributerefs root, and conditions
            // as XML key and values items under a conditions root. The condition on org with
            // values 5 and 2 leaves only objectref 1. Its attributerefs XML carries the requested
            // note attribute and not org.
            Table found = (Table)Host.Call("getObjectrefsXML", 8, "<attributerefs><item>note</item></attributerefs>",
                "<conditions><item><key>org</key><values><item>5</item><item>2</item></values></item></conditions>");
            Assert.Equal(new[] { "1" }, Column(found, "id"));
            Assert.Contains("<code>note</code>", ((SqlXml)found[0, "attributerefs"]).Value);
            Assert.DoesNotContain("<code>org</code>", ((SqlXml)found[0, "attributerefs"]).Value);
            // Null for both XML arguments applies no selection, so both objectrefs of definition 8
            // come back.
            Assert.Equal(new[] { "1", "2" }, Column(Host.Call("getObjectrefsXML", 8, null, null), "id"));
            Table second = (Table)Host.Call("getObjectrefXML", 2);
            // Objectref 2 has SQL null flags; the cell's own ToString prints "Null", which differs
            // from the "NULL" that Host.Text prints at the end of D12.
            Assert.Equal("Null", second[0, "flags"].ToString());
            Assert.Contains("<code>new</code>", ((SqlXml)second[0, "status"]).Value);
        }

        [Theory]
        [InlineData("<items><item>note</item></items>", null, "Node <attributerefs> not found!")]
        [InlineData(null, "<items><item><key>org</key></item></items>", "Node <conditions> not found!")]
        public void ObjectrefsXmlRefusesXmlWithoutItsRoot(string attributerefs, string conditions, string message)
        {
            // The root element name is checked. XML with well-formed items under any other root is
            // refused with the message naming the expected node.
            Assert.Equal(message, Assert.Throws<Exception>(() => Host.Call("getObjectrefsXML", 8, attributerefs, conditions)).Message);
        }

        [Fact]
        public void D12_ObjectrefsWithUdtColumns()
        {
            // Unlike getObjectrefsXML, getObjectrefs takes the codes as a comma-separated string
            // and the conditions as a KeyValuesPairs UDT. Its attributerefs and status columns are
            // UDTs, whose ToString joins the codes with "; " and prints the status as
            // id:code:name.
            KeyValuesPairs conditions = KeyValuesPairs.Create();
            conditions.Add("org", "2");
            Table found = (Table)Host.Call("getObjectrefs", 8, "org,note", conditions);
            Assert.Equal(new[] { "1" }, Column(found, "id"));
            Assert.Equal("org; note", found[0, "attributerefs"].ToString());
            Assert.Equal("2:open:Open", found[0, "status"].ToString());
            // The org attribute holds an organization, yet AsString(0) reads it as text and gives
            // the organization's name.
            Assert.Equal("Globex", ((AttributerefsSimple)found[0, "attributerefs"]).Item("org").value.AsString(0).Value);
            Assert.Equal(new[] { "1", "2" }, Column(Host.Call("getObjectrefs", 8, null, null), "id"));
            Assert.Equal(new[] { "NULL" }, Column(Host.Call("getObjectref", 3), "status"));
        }

        [Fact]
        public void D12_ObjectrefIsCachedPerConnection()
        {
            // getObjectref results are cached in AdministratorFunctions.objectrefsCache, keyed by
            // connection id and then by objectref id. Changing the cached entry proves that the
            // second call is served from the cache.
            Assert.Equal(new[] { "Order 1" }, Column(Host.Call("getObjectref", 1), "description"));
            AdministratorFunctions.objectrefsCache[51][1].description = "from the cache";
            Assert.Equal(new[] { "from the cache" }, Column(Host.Call("getObjectref", 1), "description"));
            // After logout and login, the call returns the service's description again, so a
            // connection's cache does not outlive its session.
            Host.Call("logout");
            Host.Call("login", "admin", "secret");
            Assert.Equal(new[] { "Order 1" }, Column(Host.Call("getObjectref", 1), "description"));
        }
    }
}
