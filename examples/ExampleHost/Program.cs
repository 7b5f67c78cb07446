// Example host: plays Outlook's part for the add-in, using the Outlook and VSTO stand-ins.
using System;
using System.Linq;
using DalviDor;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ExampleHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.Error.WriteLine("usage: ExampleHost.exe WEBAPIURL USER PASSWORD HOST DATABASE");
                return 2;
            }

            // The sign-on bundle, as the CRM's installer writes it.
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\ACT\APFWOutlookAddressBooks\1"))
            {
                key.SetValue("WebAPIURL", args[0]);
                key.SetValue("user", args[1]);
                key.SetValue("password", args[2]);
                key.SetValue("host", args[3]);
                key.SetValue("database", args[4]);
            }

            // Outlook with an empty mailbox and its main window open.
            var outlook = new Outlook.Application();
            var contacts = (Outlook.Folder)outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);
            outlook.Explorers.Add(contacts);

            var addIn = new ThisAddIn();
            addIn.Load(outlook);
            Console.WriteLine("Ribbon XML:");
            Console.WriteLine(addIn.RibbonXml);

            addIn.Started.Wait();
            foreach (System.Windows.Forms.Form window in System.Windows.Forms.Application.OpenForms)
                Console.WriteLine($"Window: {window.Text}");
            // Shutting down drains the address book's queue, so every change has reached the folder.
            addIn.Unload();

            foreach (Outlook.Folder folder in contacts.Folders)
            {
                Console.WriteLine($"{folder.Name} ({folder.AddressBookName}): {folder.Items.Count} entries");
                foreach (var item in folder.Items.OfType<Outlook.ContactItem>().OrderBy(c => c.FullName))
                    Console.WriteLine($"  {item.FullName} <{item.Email1Address}> {item.CompanyName} [{item.CustomerID}]");
            }
            return 0;
        }
    }
}
