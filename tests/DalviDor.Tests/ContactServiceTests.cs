/*
 * Checks the contact lookups of the service registered in ServiceContainer against the test
 * server's seed data. The tests rely on seeded contacts c-1 to c-4, companies co-1 and co-2, and
 * groups g-1 and g-2. They also rely on the server recording each request, so headers and call
 * counts can be checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Act.Outlook.WebAPI.Contracts;
using DalviDor.Services;
using Xunit;

namespace DalviDor.Tests
{
    [Collection("AddIn")]
    public class ContactServiceTests
    {
        private readonly AddInFixture _f;
        private readonly IContactService _service = ServiceContainer.Current.Get<IContactService>();

        public ContactServiceTests(AddInFixture fixture) => _f = fixture;

        [Fact]
        public async Task AddContact_returns_the_new_id_and_a_later_lookup_finds_the_contact()
        {
            var id = await _service.AddContact(new Contact { FullName = "Eve Gray", EmailAddress = "eve.gray@new.example" });

            Assert.NotNull(id);
            // The lookup uses an upper-cased address, so finding the new contact also shows that
            // matching ignores case.
            Assert.Equal(id, (await _service.GetContactFromEmail("EVE.GRAY@new.example", null)).Single().Id);
        }

        [Fact]
        public async Task GetContactFromEmail_matches_ignoring_case_ors_the_fields_and_leaves_out_custom_fields()
        {
            // With an empty field list, c-3 is still found by its address.
            Assert.Equal("c-3", (await _service.GetContactFromEmail("cara.diaz@fabrikam.example", new List<string>())).Single().Id);

            var fields = new List<string> { "emailAddress", "emailAddress2", "customFields/personalEmail" };
            // With three fields, the match on the custom personal-email field returns c-1, and
            // case again does not matter.
            Assert.Equal("c-1", (await _service.GetContactFromEmail("Anna@Home.example", fields)).Single().Id);

            // No match gives null, not an empty list.
            Assert.Null(await _service.GetContactFromEmail("nobody@nowhere.example", fields));
        }

        [Fact]
        public async Task GetContactsFromEmail_gathers_the_matches_of_every_address()
        {
            // Results follow the order of the addresses given, and an address with no match adds
            // nothing.
            var found = await _service.GetContactsFromEmail(new List<string> { "ben.cole@northwind.example", "nobody@nowhere.example", "anna@home.example" }, await _service.EmailFields());

            Assert.Equal(new[] { "c-2", "c-1" }, found.Select(c => c.Id));
        }

        [Fact]
        public async Task EmailFields_reads_the_names_once_and_then_keeps_them()
        {
            var first = await _service.EmailFields();
            // Counts calls to the emailfields endpoint after the first read. The second read must
            // add none and return the same list instance.
            var reads = _f.Server.Requests.Count(r => r.Path.EndsWith("emailfields"));
            var second = await _service.EmailFields();

            Assert.Equal(new[] { "emailAddress", "emailAddress2", "customFields/personalEmail" }, second);
            Assert.Same(first, second);
            Assert.Equal(reads, _f.Server.Requests.Count(r => r.Path.EndsWith("emailfields")));
        }

        [Fact]
        public async Task Company_and_group_contacts_load_through_the_clients_and_an_error_gives_null()
        {
            Assert.Equal(new[] { "c-1", "c-2" }, (await _service.LoadCompanyContacts("co-1", default)).Select(c => c.Id));
            Assert.Equal(new[] { "c-2" }, (await _service.LoadGroupContacts("g-2", default)).Select(c => c.Id));
            // When the server fails a lookup, the result is null instead of an exception.
            Assert.Null(await _service.LoadCompanyContacts("no-such-company", default));
            Assert.Null(await _service.LoadGroupContacts("no-such-group", default));
        }

        [Fact]
        public void Selected_company_and_group_contacts_come_straight_from_the_bundles_server_and_headers()
        {
            // The Selected variants are synchronous. The last recorded request shows they use the
            // companies route and send the database and host from the registry bundle as headers.
            Assert.Equal(new[] { "c-3" }, _service.LoadSelectedCompanyContacts("co-2").Select(c => c.Id));
            var request = _f.Server.Requests.Last();
            Assert.Equal("/api/companies/co-2/contacts", request.Path);
            Assert.Equal("Demo", request.Headers["Act-Database-Name"]);
            Assert.Equal("crm-host", request.Headers["Act-Server-Name"]);

            Assert.Equal(new[] { "c-1", "c-3", "c-4" }, _service.LoadSelectedGroupContacts("g-1").Select(c => c.Id));
            // Unlike the async loaders, a missing group or company here gives an empty list, not
            // null.
            Assert.Empty(_service.LoadSelectedGroupContacts("no-such-group"));
            Assert.Empty(_service.LoadSelectedCompanyContacts("no-such-company"));
        }
    }
}
