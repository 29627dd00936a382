using System;
using VelmeFen.EvverexAdministratorService;

namespace VelmeFenExample
{
    /// <summary>
    /// Signs in with the login and password given on the command line, prints each organization
    /// with its groups and users, and signs out.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: VelmeFenExample.exe <login> <password>");
                return 2;
            }

            VelmeFen.AdministratorService service = new VelmeFen.AdministratorService();
            if (!service.login(args[0], args[1]))
            {
                Console.Error.WriteLine("Login failed.");
                return 1;
            }

            foreach (OrganizationSoap organization in service.getOrganizations())
            {
                Console.WriteLine("{0} ({1})", organization.name, organization.code);
                foreach (GroupSoap group in service.getGroups(organization))
                    Console.WriteLine("  group {0} ({1})", group.name, group.code);
                foreach (UserSoap user in service.getAllUsers(organization))
                    Console.WriteLine("  user {0} <{1}>", user.login, user.email);
            }

            service.logout();
            return 0;
        }
    }
}
