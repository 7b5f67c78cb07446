/*
 * Drives the bulk test-data loader against the test Web API server and checks the outcome in the
 * server's contacts and preferences collections. RunMethods reads its CSV files from the parent of
 * the current directory. The test therefore creates a temporary root with a work subfolder,
 * switches the process current directory into it, and restores the old one in finally. The second
 * test shows that parsing a contacts file stops at the first line with too few fields.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Act.Outlook.WebAPI;
using Act.Outlook.WebAPI.Contracts;
using Act.Outlook.WebAPI.Repository;
using DalviDor.Services;
using Xunit;

namespace DalviDor.Tests
{
    [Collection("AddIn")]
    public class BulkTestDataTests
    {
        private readonly AddInFixture _f;
        private readonly IApiClient _client = ServiceContainer.Current.Get<IApiClient>();
        private readonly ContactTesting _testing = new ContactTesting(ServiceContainer.Current.Get<ILogSupport>());

        public BulkTestDataTests(AddInFixture fixture) => _f = fixture;

        private string ContactEmail(string id) => (string)_f.Server.Collection("contacts").SingleOrDefault(c => (string)c["Id"] == id)?["EmailAddress"];

        [Fact]
        public async Task RunMethods_loads_deletes_and_edits_contacts_and_loads_preferences_from_the_parent_folder()
        {
            // Two contacts are posted first so that the delete file and the edit file point at ids
            // that really exist.
            var toDelete = (await _client.ContactsPostAsync(new Contact { FullName = "Del Me" })).Result.Id;
            var toEdit = (await _client.ContactsPostAsync(new Contact { FullName = "Ed It" })).Result.Id;
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var work = Directory.CreateDirectory(Path.Combine(root, "work")).FullName;
            // The column layouts written here are the ones the loader reads: first,last,email for
            // names; id,name for deletes; id,first,last,company,email for edits; name,value for
            // preferences.
            File.WriteAllLines(Path.Combine(root, "FakeNames.csv"), new[] { "Fay,Hill,fay.hill@fake.example", "Gus,Ives,gus.ives@fake.example" });
            File.WriteAllLines(Path.Combine(root, "DeleteTestContacts.csv"), new[] { toDelete + ",Del Me" });
            File.WriteAllLines(Path.Combine(root, "EditTestContacts.csv"), new[] { $"{toEdit},Ed,It,Contoso,ed.it@contoso.example" });
            File.WriteAllLines(Path.Combine(root, "Preferences.csv"), new[] { "BULK_PREF,7" });
            // The current directory belongs to the whole process, which is one reason the assembly
            // turns off test parallelisation.
            var cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(work);
            try { _testing.RunMethods(_client); }
            finally { Directory.SetCurrentDirectory(cwd); }

            var contacts = _f.Server.Collection("contacts");
            Assert.Contains(contacts, c => (string)c["EmailAddress"] == "fay.hill@fake.example" && (string)c["LastName"] == "Hill");
            Assert.Contains(contacts, c => (string)c["EmailAddress"] == "gus.ives@fake.example");
            Assert.DoesNotContain(contacts, c => (string)c["Id"] == toDelete);
            Assert.Equal("ed.it@contoso.example", ContactEmail(toEdit));
            // The preference value is stored and compared as the string "7".
            Assert.Equal("7", (string)_f.Server.Collection("preferences").Single(p => (string)p["Name"] == "BULK_PREF")["Value"]);
        }

        [Fact]
        public void A_malformed_line_stops_the_rest_of_its_file()
        {
            var file = Path.GetTempFileName();
            // The second line has only two fields. The first line must load, but the valid third
            // line must not.
            File.WriteAllLines(file, new[] { "Abe,Lee,abe.lee@fake.example", "Hal,Jones", "Ida,King,ida.king@fake.example" });

            _testing.LoadTestContacts(_client, file);

            var emails = _f.Server.Collection("contacts").Select(c => (string)c["EmailAddress"]).ToList();
            Assert.Contains("abe.lee@fake.example", emails);
            Assert.DoesNotContain("ida.king@fake.example", emails);
        }
    }
}
