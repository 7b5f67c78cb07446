/*
 * Finds a subfolder of the default Outlook contacts folder whose name starts with the address-book
 * prefix constant, and deletes it on request.
 */
namespace DalviDor
{
    using Act.Outlook.WebAPI;
    using Microsoft.Office.Interop.Outlook;
    using System;
    using System.Linq;

    using outlook = Microsoft.Office.Interop.Outlook;

    public class OldAddressBookCleanupModule
    {
        const string ActAddressBook = "Act! Address Book";

        ILogSupport _log;

        public OldAddressBookCleanupModule(ILogSupport logSupport)
        {
            _log = logSupport;
        }

        public void DoCleanup()
        {
            // Does nothing when the lookup finds no folder.
            AddressBookFolder?.Delete();
        }

        public Folder AddressBookFolder
        {
            get
            {
                try
                {
                    // Returns the first matching subfolder, or null when the contacts folder is
                    // not a Folder or no name matches; any exception during the lookup is logged
                    // and also yields null.
                    return (Globals.ThisAddIn.outlookApplicationWrapper.Session
                            .GetDefaultFolder(outlook.OlDefaultFolders.olFolderContacts) as Folder)?
                            .Folders
                            .Cast<Folder>()
                            .FirstOrDefault(f => f.Name.StartsWith(ActAddressBook));
                }
                catch (System.Exception ex)
                {
                    _log.LogError(ex);
                }

                return null;
            }
        }
    }
}
