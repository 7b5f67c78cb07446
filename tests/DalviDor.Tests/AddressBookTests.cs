/*
 * Exercises the address-book sync against the Outlook folder the add-in manages, using the one
 * add-in the fixture collection starts. Each check turns the folder contents and the expected
 * entries into the same sorted "id name company email" lines, so item order and object identity do
 * not affect the result. Tests that must not disturb the shared mailbox run inside WithOutlook,
 * which points the add-in at a fresh Outlook application and restores the previous wrapper
 * afterwards. The other tests act on the startup folder itself.
 */
using System.Linq;
using System.Threading.Tasks;
using Act.Outlook.WebAPI;
using DalviDor.Services;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DalviDor.Tests
{
    [Collection("AddIn")]
    public class AddressBookTests
    {
        /// <summary>
        /// This is the manager held by the global add-in instance, so whatever these tests do to
        /// its folder is seen by every later test in the collection.
        /// </summary>
        private readonly AddressBookManager _manager = Globals.ThisAddIn.addressBookManager;

        /// <summary>
        /// The fixture parameter is taken only so xUnit starts the shared add-in before these tests
        /// run; the instance itself is not used.
        /// </summary>
        public AddressBookTests(AddInFixture fixture) { }

        /// <summary>
        /// Items that are not ContactItem are skipped by OfType, and the lines are sorted so the
        /// comparison ignores the order of items in the folder.
        /// </summary>
        private static string[] Folder(AddressBookManager manager) => manager.AddressBookFolder.Items.OfType<Outlook.ContactItem>()
            .Select(c => $"{c.CustomerID} {c.FullName} {c.CompanyName} {c.Email1Address}").OrderBy(s => s).ToArray();

        private static Outlook.Folder ContactsOf(Outlook.Application outlook) =>
            (Outlook.Folder)outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);

        /// <summary>
        /// Builds lines of the same shape from entries, so a folder matches a list exactly when the
        /// two sorted arrays are equal. Duplicates are kept, so two identical items would not match
        /// a single entry.
        /// </summary>
        private static string[] Lines(params AddressBookEntry[] entries) =>
            entries.Select(e => $"{e.id} {e.fullName} {e.company} {e.emailAddress}").OrderBy(s => s).ToArray();

        [Fact]
        public void ReconcileAddressBook_adds_edits_and_deletes_items_until_the_folder_matches_on_every_run()
        {
            // Runs against a separate Outlook application so the adds and deletes here never reach
            // the shared startup folder.
            AddInFixture.WithOutlook(outlook =>
            {
                // This manager is created inside WithOutlook, so it works on the fresh mailbox
                // instead of the add-in's own manager.
                var manager = new AddressBookManager(TaskScheduler.Default);
                var anna = new AddressBookEntry(null, "c-1", false, "Anna Berg", "Northwind Traders", "anna.berg@northwind.example");
                var ben = new AddressBookEntry(null, "c-2", false, "Ben Cole", "Northwind Traders", "ben.cole@northwind.example");
                var annaEdited = new AddressBookEntry(null, "c-1", false, "Anna Berg-Lund", "Contoso", "anna.berg@contoso.example");
                var xia = new AddressBookEntry(null, "x-1", false, "Xia Young", "Contoso", "xia@contoso.example");
                // Checks that the returned task reports success, then polls the folder for up to
                // ten seconds. WaitFor returns the last read even when it never matched, so a
                // mismatch fails with a readable diff instead of hanging.
                void ReconcileUntilTheFolderMatches(params AddressBookEntry[] entries)
                {
                    Assert.True(manager.ReconcileAddressBook(entries).Result);
                    Assert.Equal(Lines(entries), AddInFixture.WaitFor(() => Folder(manager), f => f.SequenceEqual(Lines(entries))));
                }

                // This first run starts from an empty folder, so both entries must be added.
                ReconcileUntilTheFolderMatches(anna, ben);

                // Second run: c-1 keeps its id but every other field changes, c-2 is left out, and
                // x-1 is new. One edit, one delete and one add are needed.
                ReconcileUntilTheFolderMatches(annaEdited, xia);

                // Changes made in Outlook since the last run are put right by the next one.
                var items = manager.AddressBookFolder.Items.OfType<Outlook.ContactItem>().ToList();
                // The folder is changed directly here: one item is removed and another renamed.
                // The next run must restore both.
                items.Single(c => c.CustomerID == "x-1").Delete();
                items.Single(c => c.CustomerID == "c-1").FullName = "Changed in Outlook";
                ReconcileUntilTheFolderMatches(annaEdited, xia);

                // Even after the folder is emptied, the same entries are rebuilt in full.
                manager.ClearAddressBook();
                ReconcileUntilTheFolderMatches(annaEdited, xia);

                // A run that fails after a successful one reports the failure.
                Globals.ThisAddIn.outlookApplicationWrapper = new OutlookApplication(null);
                // Clearing the cached folder makes the next run look it up through the wrapper,
                // which now holds no application. The test expects that run to return false.
                // WithOutlook's finally restores the wrapper afterwards.
                manager.addressBookFolder = null;
                Assert.False(manager.ReconcileAddressBook(new[] { annaEdited, xia }).Result);
            });
        }

        [Fact]
        public void AddContactItemFromAddressBookEntry_adds_one_item_and_ClearAddressBook_empties_the_folder()
        {
            // This test acts on the shared folder, so it reads the count first instead of assuming
            // a size.
            var count = _manager.AddressBookFolder.Items.Count;
            _manager.AddContactItemFromAddressBookEntry(new AddressBookEntry(null, "y-1", false, "Yuri Zane", "Tailspin", "yuri@tailspin.example"));

            Assert.Equal(count + 1, _manager.AddressBookFolder.Items.Count);
            Assert.Contains("y-1 Yuri Zane Tailspin yuri@tailspin.example", Folder(_manager));

            // Clearing leaves the shared folder empty for any later test in the collection.
            _manager.ClearAddressBook();
            Assert.Equal(0, _manager.AddressBookFolder.Items.Count);
        }

        [Fact]
        public void A_folder_not_shown_under_the_address_book_name_is_not_reused()
        {
            AddInFixture.WithOutlook(outlook =>
            {
                // This subfolder has the address-book name but is not set to show as an Outlook
                // address book.
                var plain = (Outlook.Folder)ContactsOf(outlook).Folders.Add("Act! Address Book", null);

                // Reading AddressBookFolder is expected to create a new folder instead of reusing
                // the plain one, which leaves the contacts folder with two subfolders.
                var folder = new AddressBookManager(TaskScheduler.Default).AddressBookFolder;

                Assert.NotSame(plain, folder);
                Assert.Equal("Act! Address Book", folder.AddressBookName);
                Assert.True(folder.ShowAsOutlookAB);
                Assert.Equal(2, ContactsOf(outlook).Folders.Count);
            });
        }

        [Fact]
        public void DoCleanup_deletes_the_old_address_book_folder_and_does_nothing_without_one()
        {
            AddInFixture.WithOutlook(outlook =>
            {
                var folders = ContactsOf(outlook).Folders;
                // Only the folder with the address-book name plus a suffix is expected to be
                // removed; the unrelated folder stays.
                folders.Add("Act! Address Book (2019)", null);
                folders.Add("Personal", null);
                var cleanup = new OldAddressBookCleanupModule(ServiceContainer.Current.Get<ILogSupport>());

                cleanup.DoCleanup();
                Assert.Equal(new[] { "Personal" }, folders.Cast<Outlook.Folder>().Select(f => f.Name));

                // A second run finds nothing to delete and must leave the list unchanged.
                cleanup.DoCleanup();
                Assert.Equal(new[] { "Personal" }, folders.Cast<Outlook.Folder>().Select(f => f.Name));
            });
        }

        [Fact]
        public void Explorer_and_inspector_refreshes_reach_the_ribbon_and_closed_windows_are_dropped()
        {
            var ribbonUI = Globals.ThisAddIn.RibbonUI;
            // Each window wrapper's invalidate event is expected to reach the ribbon, which
            // records control ids in the order they arrive.
            Globals.ThisAddIn.explorers.Single().RaiseInvalidateControl("explorerButton");

            // Opening an inspector is expected to give the add-in exactly one inspector wrapper.
            var inspector = Globals.ThisAddIn.Application.Inspectors.Add(new object());
            Globals.ThisAddIn.inspectors.Single().RaiseInvalidateControl("inspectorButton");

            Assert.Equal(new[] { "explorerButton", "inspectorButton" }, ribbonUI.Invalidated);
            // Closing the window must remove its wrapper from the add-in's list.
            inspector.Close(Outlook.OlInspectorClose.olDiscard);
            Assert.Empty(Globals.ThisAddIn.inspectors);
        }
    }
}
