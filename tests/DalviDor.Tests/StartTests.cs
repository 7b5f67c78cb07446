/*
 * Compares the add-in's loaded contacts, companies, groups and address-book entries against the
 * fixture server's seed. Also runs ExampleHost under mono against an unused local port and expects
 * a clean exit whose output shows the connection-failure window and the ribbon.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace DalviDor.Tests
{
    /// <summary>
    /// xUnit shares one AddInFixture across every class in this collection and does not run those
    /// classes in parallel.
    /// </summary>
    [Collection("AddIn")]
    public class StartTests
    {
        private readonly AddInFixture _f;

        public StartTests(AddInFixture fixture) => _f = fixture;

        [Fact]
        public void Start_loads_the_seed_and_fills_the_address_book_with_each_contact_that_has_an_email_address()
        {
            var helper = Globals.ThisAddIn.addinAPIHelper;
            Assert.Equal(_f.Server.Collection("contacts").Count, helper.Contacts.Count);
            Assert.Equal(_f.Server.Collection("companies").Count, helper.Companies.Count);
            Assert.Equal(_f.Server.Collection("groups").Count, helper.Groups.Count);

            // Contacts with a null EmailAddress are left out, and both sides are sorted "Id
            // FullName Email" strings, so entry order does not matter.
            var withEmail = _f.Server.Collection("contacts").Where(c => (string)c["EmailAddress"] != null);
            Assert.Equal(withEmail.Select(c => $"{c["Id"]} {c["FullName"]} {c["EmailAddress"]}").OrderBy(s => s),
                _f.StartupEntries.Select(c => $"{c.CustomerID} {c.FullName} {c.Email1Address}").OrderBy(s => s));
            Assert.Equal("Act! Address Book", _f.Contacts.Folders.Cast<Microsoft.Office.Interop.Outlook.Folder>().First().AddressBookName);
        }

        [Fact]
        public void Without_a_reachable_web_api_the_example_host_stays_up_and_shows_the_unable_to_connect_window()
        {
            // The URL points at a free loopback port, so no web API answers there.
            var start = new ProcessStartInfo("mono", $"ExampleHost.exe http://127.0.0.1:{AddInFixture.FreePort()} chris secret crm-host Demo")
            {
                WorkingDirectory = AddInFixture.Dir,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            string output;
            using (var host = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps a full redirected pipe from blocking
                // the child process.
                output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                Assert.Equal(0, host.ExitCode);
            }
            // Runs only after the host exits and passes the fixture's own server URL, not the
            // unreachable one given to the host.
            AddInFixture.WriteBundle(_f.Url);

            Assert.Contains("Window: Unable to connect", output);
            Assert.Contains("onLoad=\"Ribbon_Load\"", output);
        }
    }
}
