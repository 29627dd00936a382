// Stand-in for the Evverex Administrator web service, which can't be had here: a small working
// replacement that answers VelmeFen's SOAP calls from a directory kept in an XML file.
using System;
using System.Threading;

namespace AdministratorServiceStub
{
    /// <summary>
    /// Starts the replacement: AdministratorService.exe directory.xml http://127.0.0.1:8080/
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: AdministratorService.exe <directory.xml> <url prefix, such as http://127.0.0.1:8080/>");
                Environment.Exit(2);
            }
            new Server(Directory.Load(args[0]), args[1]).Start();
            Console.WriteLine("Listening on " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
