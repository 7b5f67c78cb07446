using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalviDor.Tests
{
    /// <summary>
    /// One add-in for the whole run, started as the example host starts it: the sign-on bundle in
    /// the registry, the Web API stand-in on a free loopback port, and the stand-in Outlook.
    /// </summary>
    public sealed class AddInFixture : IDisposable
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        public AddInFixture()
        {
            Url = $"http://127.0.0.1:{FreePort()}";
            Server = new WebApiServer.WebApiServer(Url + "/", Path.Combine(Dir, "seed.json"));
            Server.Start();
            WriteBundle(Url);

            Outlook = new Outlook.Application();
            Contacts = (Outlook.Folder)Outlook.Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);
            Outlook.Explorers.Add(Contacts);
            AddIn = new ThisAddIn();
            Task.Run(() => AddIn.Load(Outlook)).Wait();
            AddIn.Started.Wait();

            // The sync has finished once the folder holds what the add-in handed it.
            var expected = Server.Collection("contacts").Count(c => (string)c["EmailAddress"] != null);
            StartupEntries = WaitFor(() => AddIn.addressBookManager.AddressBookFolder.Items.OfType<Outlook.ContactItem>().ToList(), l => l.Count == expected);
        }

        public WebApiServer.WebApiServer Server { get; }
        public string Url { get; }
        public Outlook.Application Outlook { get; }
        public Outlook.Folder Contacts { get; }
        public ThisAddIn AddIn { get; }
        public List<Outlook.ContactItem> StartupEntries { get; }

        public static void WriteBundle(string url)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\ACT\APFWOutlookAddressBooks\1"))
            {
                key.SetValue("WebAPIURL", url);
                key.SetValue("user", "chris");
                key.SetValue("password", "secret");
                key.SetValue("host", "crm-host");
                key.SetValue("database", "Demo");
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Reads a value until it passes the test or ten seconds have passed.</summary>
        public static T WaitFor<T>(Func<T> read, Func<T, bool> done)
        {
            var value = read();
            for (int i = 0; i < 100 && !done(value); i++)
            {
                Thread.Sleep(100);
                value = read();
            }
            return value;
        }

        /// <summary>Runs the action with the add-in looking at another Outlook mailbox.</summary>
        public static void WithOutlook(Action<Outlook.Application> action)
        {
            var wrapper = Globals.ThisAddIn.outlookApplicationWrapper;
            var outlook = new Outlook.Application();
            Globals.ThisAddIn.outlookApplicationWrapper = new OutlookApplication(outlook);
            try { action(outlook); }
            finally { Globals.ThisAddIn.outlookApplicationWrapper = wrapper; }
        }

        public void Dispose() => Server.Dispose();
    }

    [CollectionDefinition("AddIn")]
    public class AddInCollection : ICollectionFixture<AddInFixture> { }
}
