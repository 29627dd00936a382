using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AdministratorServiceStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    /// <summary>
    /// Starts the web service replacement once, on a free loopback port with the tests' own
    /// directory, and points VelmeFen's URL setting at it.
    /// </summary>
    public static class Replacement
    {
        static Replacement()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directory.xml");
            new Server(AdministratorServiceStub.Directory.Load(path), prefix).Start();

            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(VelmeFen.AdministratorService).Assembly
                .GetType("VelmeFen.Properties.Settings").GetProperty("Default").GetValue(null, null);
            settings["VelmeFen_EvverexAdministratorService_AdministratorService"] = prefix + "admin/soap/ws/1";
        }

        public static void Start() { }
    }

    /// <summary>
    /// A test signed in to the replacement as admin through VelmeFen; it signs out at the end.
    /// </summary>
    public abstract class SignedIn : IDisposable
    {
        protected readonly VelmeFen.AdministratorService service = new VelmeFen.AdministratorService();

        protected SignedIn()
        {
            Replacement.Start();
            Assert.True(service.login("admin", "secret"));
        }

        public void Dispose()
        {
            service.logout();
        }
    }
}
