/*
 * Drives the client class VelmeFen.AdministratorService against the replacement service. The
 * SignedIn base gives each test its own service object, already logged in as admin, and logs it
 * out when the test ends. Records returned by one call are passed to the next as lookup keys, for
 * example an organization to getGroups and then a group to getGroupUsers. Single lookups that find
 * nothing return null, and empty lists come back as empty arrays. Once a login fails, the client
 * has no session, and service calls throw ServiceFailed.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using VelmeFen.EvverexAdministratorService;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The client jobs V1–V12 through VelmeFen.AdministratorService against the replacement.
    /// </summary>
    public class VelmeFenTests : SignedIn
    {
        const string ServiceFailed = "Administrator service is not available: no session could be made with the stored login and password.";

        [Theory]
        [InlineData(" ", "secret", "Login is empty.")]
        [InlineData("admin", "", "Password is empty.")]
        public void EmptyLoginOrPasswordThrowsTheResourceText(string login, string password, string message)
        {
            // A login of one space counts as empty, so blanks are checked before any request is
            // made.
            Exception e = Assert.Throws<Exception>(() => service.login(login, password));
            Assert.Equal(message, e.Message);
        }

        [Fact]
        public void V1_SignsInAndOut_BadCredentialsLeaveNoSession()
        {
            // Wrong credentials make login return false rather than throw. They also drop the
            // session the constructor opened, so the next call fails instead of using it.
            Assert.False(service.login("admin", "wrong"));
            Assert.Equal(ServiceFailed, Assert.Throws<Exception>(() => service.getOrganizations()).Message);
            Assert.True(service.login("admin", "secret"));
            Assert.True(service.logout());
            Assert.False(service.login("admin", "wrong"));
            Assert.Equal(ServiceFailed, Assert.Throws<Exception>(() => service.getOrganizations()).Message);
            // logout with no session returns false.
            Assert.False(service.logout());
        }

        [Fact]
        public void V1_AProxyThatCannotBeUsedLeavesNoSession()
        {
            // Turns on the current user's Windows proxy setting, pointing it at a host named
            // proxy. login then returns false and the earlier session is gone too. The finally
            // block deletes both values so that later tests reach the loopback service directly.
            RegistryKey settings = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);
            settings.SetValue("ProxyEnable", 1);
            settings.SetValue("ProxyServer", "http=proxy:8080;https=proxy:8080");
            try
            {
                Assert.False(service.login("admin", "secret"));
                Assert.Equal(ServiceFailed, Assert.Throws<Exception>(() => service.getOrganizations()).Message);
            }
            finally
            {
                settings.DeleteValue("ProxyEnable");
                settings.DeleteValue("ProxyServer");
                settings.Close();
            }
        }

        [Fact]
        public void V1_AfterLogoutTheNextCallSignsInAgain()
        {
            // After a plain logout the client still holds the login and password, so the next call
            // signs in again by itself and returns both organizations.
            Assert.True(service.logout());
            Assert.Equal(2, service.getOrganizations().Length);
        }

        [Fact]
        public void V2_Organizations()
        {
            Assert.Equal(new[] { "acme", "globex" }, service.getOrganizations().Select(o => o.code));
            OrganizationSoap globex = service.getOrganization("globex");
            Assert.Equal("Globex", globex.name);
            // Times in the client records are strings in yyyy-MM-dd HH:mm:ss form.
            Assert.Equal("2022-02-02 10:30:00", globex.modifytime);
            Assert.Null(service.getOrganization("none"));
        }

        [Fact]
        public void V3_GroupsAndTheirUsers()
        {
            OrganizationSoap acme = service.getOrganization("acme");
            Assert.Equal(new[] { "admins" }, service.getGroups(acme).Select(g => g.code));
            GroupSoap admins = service.getGroup(acme, "admins");
            Assert.Equal(new[] { "admin", "bob" }, service.getGroupUsers(admins).Select(u => u.login));
            // The staff group belongs to organization 2, so looking it up under the first
            // organization returns null.
            Assert.Null(service.getGroup(acme, "staff"));
        }

        [Fact]
        public void V4_Departments()
        {
            OrganizationSoap acme = service.getOrganization("acme");
            Assert.Equal(new[] { "sales" }, service.getDepartments(acme).Select(d => d.code));
            Assert.Equal("floor 2", service.getDepartment(acme, "sales").data_one);
            Assert.Equal(new[] { "sales" }, service.getUserDepartments(service.getAllUser(acme, "bob")).Select(d => d.code));
            // A user with no departments gets an empty array, not null.
            Assert.Empty(service.getUserDepartments(service.getAllUser(acme, "admin")));
        }

        [Fact]
        public void V5_JobTitles()
        {
            OrganizationSoap acme = service.getOrganization("acme");
            Assert.Equal(new[] { "manager" }, service.getJobs(acme).Select(j => j.code));
            Assert.Equal("2", service.getJob(acme, "manager").course);
            Assert.Equal(new[] { "manager" }, service.getUserJobs(service.getAllUser(acme, "bob")).Select(j => j.code));
        }

        [Fact]
        public void V6_UsersInAndOutOfTemporaryStorage()
        {
            OrganizationSoap acme = service.getOrganization("acme");
            Assert.Equal(new[] { "admin", "bob", "carol" }, service.getAllUsers(acme).Select(u => u.login));
            Assert.Equal(new[] { "admin", "bob" }, service.getUsers(acme).Select(u => u.login));
            Assert.Equal(new[] { "carol" }, service.getSpareUsers(acme).Select(u => u.login));
            Assert.Equal("3", service.getAllUser(acme, "carol").id);
            // The locked third user is found only by getAllUser and getSpareUser; getSpareUser
            // returns null for a regular user.
            Assert.Null(service.getUser(acme, "carol"));
            Assert.Equal("carol@acme.example", service.getSpareUser(acme, "carol").email);
            Assert.Null(service.getSpareUser(acme, "bob"));
        }

        [Fact]
        public void V7_Classificators()
        {
            OrganizationSoap acme = service.getOrganization("acme");
            Assert.Equal(new[] { "north" }, service.getClassificators(acme).Select(c => c.code));
            Assert.Equal("North region", service.getClassificator(acme, "north").name);
            Assert.Empty(service.getClassificators(service.getOrganization("globex")));
        }

        [Fact]
        public void V8_Processes()
        {
            OrganizationSoap globex = service.getOrganization("globex");
            Assert.Equal(new[] { "orders", "hiring" }, service.getAllProcesses().Select(p => p.code));
            Assert.Equal(new[] { "hiring" }, service.getProcesses(globex).Select(p => p.code));
            Assert.Equal("7", service.getProcess(globex, "hiring").id);
            UserSoap admin = service.getAllUser(globex, "admin");
            Assert.Equal(new[] { "orders" }, service.getUserProcesses(admin).Select(p => p.code));
            Assert.Equal("sales", service.getUserProcess(admin, "orders").segment);
            Assert.Null(service.getUserProcess(admin, "hiring"));
        }

        [Fact]
        public void V9_Objectdefs()
        {
            Assert.Equal(new[] { "order", "candidate" }, service.getAllObjectdefs().Select(o => o.code));
            ProcessSoap orders = service.getProcess(service.getOrganization("acme"), "orders");
            Assert.Equal(new[] { "order" }, service.getObjectdefs(orders).Select(o => o.code));
            Assert.Equal("8", service.getObjectdef(orders, "order").id);
        }

        [Fact]
        public void V10_Attributedefs()
        {
            // A definition lookup needs only its id, so a bare ObjectdefSoap with id "8" is
            // enough.
            ObjectdefSoap order = new ObjectdefSoap { id = "8" };
            Assert.Equal(new[] { "customer", "note" }, service.getAttributedefs(order).Select(a => a.code));
            Assert.Equal("7", service.getAttributedef(order, "customer").type);
        }

        [Fact]
        public void V11_ObjectrefsAsXml()
        {
            // Unlike DraveNia's XML text, the client takes conditions as KeyValuesPairSoap records
            // whose values are a string array.
            KeyValuesPairSoap customer = new KeyValuesPairSoap { key = "org", values = new[] { "2", "5" } };
            ObjectrefXMLSoap[] found = service.getObjectrefsXML(new ObjectdefSoap { id = "8" }, new[] { "note" }, new[] { customer });
            Assert.Equal("1", Assert.Single(found).id);
            Assert.Contains("<code>note</code>", found[0].attributerefs);
            Assert.DoesNotContain("<code>org</code>", found[0].attributerefs);
            Assert.Contains("<code>open</code>", service.getObjectrefXML(1).status);
            Assert.Null(service.getObjectrefXML(99));
        }

        [Fact]
        public void V12_ObjectrefsWithTheirValues()
        {
            ObjectdefSoap order = new ObjectdefSoap { id = "8" };
            // Empty arrays and nulls in the selection arguments both return every objectref of the
            // definition. With 1 and 1 in the last two arguments, only objectref 2 comes back.
            ObjectrefComplexSoap[] all = service.getObjectrefs(order, new string[0], new KeyValuesPairSoap[0], new SortPairSoap[0], null, null);
            Assert.Equal(new[] { "1", "2" }, all.Select(o => o.id));
            Assert.Equal(new[] { "2" }, service.getObjectrefs(order, null, null, null, 1, 1).Select(o => o.id));

            ObjectrefComplexSoap first = service.getObjectref(1);
            // The twelve values follow the code order used in ValueTests' D13: organization first,
            // the file at index 7 with two parts, and the real value 1500.50 at index 9.
            Assert.Equal(12, first.attributerefs.Length);
            Assert.Equal("open", first.status.code);
            Assert.IsType<OrganizationSimpleSoap>(first.attributerefs[0].values[0]);
            Assert.Equal(2, ((FileSimpleSoap)first.attributerefs[7].values[0]).consist.Length);
            Assert.Equal(1500.50m, first.attributerefs[9].values[0]);
            Assert.Null(service.getObjectref(99));
        }
    }
}
