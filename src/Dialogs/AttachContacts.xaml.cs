/*
 * Runs a modal WPF dialog in which the user moves contacts, held as (name, id) string tuples, from
 * an available list to a chosen list, and the caller reads the result through SelectedContacts.
 * Window_Initialized binds two observable collections to the list boxes. Window_SourceInitialized
 * then loads company, group and contact pairs from the add-in's API helper, selects the All filter
 * to fill the available list and moves any seededContacts across, so seededContacts must be set
 * before the dialog is shown. The filter combo chooses between all contacts and a second combo of
 * companies or groups, and picking an entry there loads that entry's contacts. The text box
 * narrows the available list by name through ContactFilter, and a new contact can be created in a
 * nested dialog, saved through the API and added straight to the chosen list.
 */
using Act.Outlook.WebAPI.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace DalviDor.Dialogs
{
    public partial class AttachContacts
    {
        private const String LOG_SOURCE = "AttachContacts";
        private static readonly Logger _log;

        static AttachContacts()
        {
            // Every instance shares the add-in's logger, which is fetched once when the type is
            // first used.
            _log = Globals.ThisAddIn._log;
        }

        /// <summary>
        /// Matches the signature of NewContactForSelection so that method can be passed to
        /// Dispatcher.BeginInvoke with an object array of name and id.
        /// </summary>
        public delegate void AddChosenContact(String fullname, String contactId);

        public List<string> ChooseFrom { get; set; } = new List<string>();

        /// <summary>
        /// The order matters: CmbFilterOptions_SelectionChanged and CmbContactView_SelectionChanged
        /// treat index 0 as all contacts, 1 as companies and 2 as groups.
        /// </summary>
        private List<String> filterOptions { get; set; } = new List<string>() { Properties.Resources.Preferences_All, Properties.Resources.Companies, Properties.Resources.Groups };
        private ObservableCollection<Tuple<String, String>> chooseFromList = new ObservableCollection<Tuple<String, String>>();
        private ObservableCollection<Tuple<String, String>> chosenlist = new ObservableCollection<Tuple<String, String>>();

        /// <summary>
        /// Each pair is (name, id). The companies and groups lists are copied into cmbContactView
        /// in the same order, so a combo index is also an index into the matching list here.
        /// </summary>
        internal List<(String, String)> contactViewCompanies = new List<(String, String)>();
        internal List<(String, String)> contactViewGroups = new List<(String, String)>();
        internal List<(string, string)> contactViewContacts = new List<(String, String)>();

        /// <summary>
        /// Set by the caller before the dialog is shown. Only Item2, the id, is used to find each
        /// one in the available list; ids with no match are skipped.
        /// </summary>
        internal List<Tuple<String, String>> seededContacts = new List<Tuple<String, String>>();

        public AttachContacts()
        {
            _log.WriteDebug(LOG_SOURCE, ">>AttachContacts");
            InitializeComponent();
            LocalizeStrings();
            _log.WriteDebug(LOG_SOURCE, "<<AttachContacts");
        }

        public bool? ShowDialog(bool doInterop)
        {
            System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(this);
            // Makes the dialog owned by the host process's main window, so it stays above that
            // window while it is modal.
            wih.Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;

            return base.ShowDialog();
        }

        private void LocalizeStrings()
        {
            PageHeader.Content = Properties.Resources.AttachContacts_PageHeader;
            grpFilter.Header = Properties.Resources.AttachContacts_Filter;
            lblLookFor.Content = Properties.Resources.AttachContacts_lblLookFor;
            btnNewContact.Content = Properties.Resources.AttachContacts_btnNewContact;
            lblChooseFromContacts.Content = Properties.Resources.AttachContacts_lblChooseFromContacts;
            lblSelectedContacts.Content = Properties.Resources.AttachContacts_lblSelectedContacts;
            chkPrivate.Content = Properties.Resources.AttachContacts_chkPrivate;
            btnCancel.Content = Properties.Resources.AttachContacts_btnCancel;
            btnOK.Content = Properties.Resources.AttachContacts_btnOk;
        }

        /// <summary>
        /// Used as the view filter of the available list. An empty search box passes every item;
        /// otherwise an item passes when its name contains the text, ignoring case, so "ab" passes
        /// "xAby". An item with a null name, or one that is not a string tuple, fails.
        /// </summary>
        private bool ContactFilter(Object item)
        {
            bool isValid = false;
            string lookFor = txtLookFor.Text;

            if (String.IsNullOrEmpty(lookFor))
            {
                isValid = true;
            }
            else
            {
                Tuple<String, String> itemObject = item as Tuple<String, String>;
                if (itemObject != null)
                {
                    if (itemObject.Item1 != null)
                    {
                        isValid = !(itemObject.Item1.IndexOf(lookFor, StringComparison.OrdinalIgnoreCase) == -1);
                    }
                }
            }
            return isValid;
        }

        public List<Tuple<String, String>> SelectedContacts
        {
            get
            {
                // Reads the chosen list box, which is bound to chosenlist, and returns a new list,
                // so later changes to the dialog do not alter a list already returned.
                return lstSelected.Items.Cast<Tuple<String, String>>().ToList();
            }
        }

        private void CmbFilterOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, "CmbFilterOptions_SelectionChanged");
            switch ((sender as ComboBox).SelectedIndex)
            {
                case 0:  // "All"
                    // With All, the second combo has no use, so it is disabled and the available
                    // list shows every loaded contact.
                    cmbContactView.IsEnabled = false;
                    ReloadChooseFromListBox(contactViewContacts, "");
                    break;
                case 1:  // "Companies"
                    cmbContactView.IsEnabled = true;
                    // Refilling the combo clears its selection and then selects the first entry.
                    // This raises CmbContactView_SelectionChanged, which loads that company's
                    // contacts when the list is not empty.
                    ReloadComboListBox(cmbContactView, contactViewCompanies, "");
                    break;
                case 2:  // "Groups"
                    cmbContactView.IsEnabled = true;
                    ReloadComboListBox(cmbContactView, contactViewGroups, "");
                    break;
            }
            if (lstChooseFrom.ItemsSource != null)
            {
                (CollectionViewSource.GetDefaultView(lstChooseFrom.ItemsSource) as ListCollectionView).Filter = new Predicate<Object>(this.ContactFilter);
            }
            // Clearing the search box after the filter is set raises txtLookFor_TextChanged when
            // the text was not already empty, so the view is refreshed with no search term.
            txtLookFor.Text = String.Empty;
        }

        private void CmbFilterOptions_DropDownOpened(object sender, EventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, $"CmbFilterOptions_DropDownOpened: {(sender as ComboBox).IsDropDownOpen}");
        }

        private void CmbFilterOptions_DropDownClosed(object sender, EventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, $"CmbFilterOptions_DropDownClosed: {(sender as ComboBox).IsDropDownOpen}");
        }

        private void CmbContactView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, ">>CmbContactView_SelectionChanged");
            // Refilling the combo clears it first, which raises this handler with index -1. There
            // is then no entry to load.
            if (cmbContactView.SelectedIndex == -1)
            {
                return;
            }
            switch (cmbFilterOptions.SelectedIndex)
            {
                case 1:  // Companies
                    if (contactViewCompanies.Any<(String, String)>())
                    {
                        // Indexing by the combo position works because ReloadComboListBox added
                        // the combo items from this same list in the same order.
                        var companyId = contactViewCompanies[cmbContactView.SelectedIndex].Item2;
                        var contacts = Globals.ThisAddIn.addinAPIHelper
                            .LoadSelectedCompanyContacts(companyId);
                        // The returned pairs replace the whole available list. Contacts already
                        // chosen stay in the chosen list.
                        ReloadChooseFromListBox(contacts, "");
                    }
                    break;
                case 2:  // Groups
                    if (contactViewGroups.Any<(String, String)>())
                    {
                        var groupId = contactViewGroups[cmbContactView.SelectedIndex].Item2;
                        var contacts = Globals.ThisAddIn.addinAPIHelper
                            .LoadSelectedGroupContacts(groupId);
                        ReloadChooseFromListBox(contacts, "");
                    }
                    break;
            }
            if (lstChooseFrom.ItemsSource != null)
            {
                (CollectionViewSource.GetDefaultView(lstChooseFrom.ItemsSource) as ListCollectionView).Filter = new Predicate<Object>(this.ContactFilter);
            }
            // As in the filter handler, a new list starts without a search term.
            txtLookFor.Text = String.Empty;
            _log.WriteDebug(LOG_SOURCE, "<<CmbContactView_SelectionChanged");
        }

        private void CmbContactView_DropDownOpened(object sender, EventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, $"CmbContactView_DropDownOpened: {(sender as ComboBox).IsDropDownOpen}");
        }

        private void CmbContactView_DropDownClosed(object sender, EventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, $"CmbContactView_DropDownClosed: {(sender as ComboBox).IsDropDownOpen}");
        }

        private void LstChooseFrom_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, "LstChooseFrom_MouseDoubleClick");
        }

        private void BtnAddContact_Click(object sender, RoutedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, ">>BtnAddContact_Click");
            MoveToSelected();
            _log.WriteDebug(LOG_SOURCE, "<<BtnAddContact_Click");
        }

        private void BtnRemoveContact_Click(object sender, RoutedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, ">>BtnRemoveContact_Click");
            MoveFromSelected();
            _log.WriteDebug(LOG_SOURCE, "<<BtnRemoveContact_Click");
        }

        private void BtnAddAllContacts_Click(object sender, RoutedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, ">>BtnAddAllContacts_Click");
            // Selecting every item in the available list lets MoveToSelected move them all. Items
            // hidden by the search filter are not in the view, so they are not selected or moved.
            lstChooseFrom.SelectAll();
            MoveToSelected();
            _log.WriteDebug(LOG_SOURCE, "<<BtnAddAllContacts_Click");
        }

        private void BtnRemoveAllContacts_Click(object sender, RoutedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, ">>BtnRemoveAllContacts_Click");
            // Same pattern as adding all: select everything in the chosen list, then move it back.
            lstSelected.SelectAll();
            MoveFromSelected();
            _log.WriteDebug(LOG_SOURCE, "<<BtnRemoveAllContacts_Click");
        }

        private void LstSelected_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, "LstSelected_MouseDoubleClick");
        }

        private void ChkPrivate_Checked(object sender, RoutedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, "ChkPrivate_Checked");
        }

        private void ChkPrivate_Unchecked(object sender, RoutedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, "ChkPrivate_Unchecked");
        }

        private async void BtnNewContact_Click(object sender, RoutedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, $">>BtnNewContact_Click * Name {e.RoutedEvent.Name}");

            try
            {
                var newContact = new NewContact();
                newContact.Owner = this;
                // The work runs off the UI thread so the API call can be awaited. The dialog
                // itself and any change to the bound lists go back through the dispatcher.
                // Awaiting BeginInvoke waits until the modal dialog closes, so dialogResult is
                // read only after ShowDialog returns. Awaited, so a failure in the work reaches the
                // catches below.
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    bool? dialogResult = false;
                    await newContact.Dispatcher.BeginInvoke(new Action(() => { dialogResult = newContact.ShowDialog(); }));
                    if (dialogResult == true)
                    {
                        var contact = newContact.TheContact;
                        _log.WriteDebug(LOG_SOURCE, $"BtnNewContact_Click * AddContact(<{contact.FullName}/{contact.EmailAddress}>)");
                        // The id returned by the API is stored on the contact before it is shown
                        // in the chosen list and used for the address book entry.
                        contact.Id = await Globals.ThisAddIn.addinAPIHelper.AddContact(contact);
                        try
                        {
                            // newContact was created on the UI thread, so its dispatcher is the
                            // one that owns chosenlist. A failure here is only logged, and the
                            // address book step still runs.
                            await newContact.Dispatcher.BeginInvoke(new AddChosenContact(NewContactForSelection), new object[] { contact.FullName, contact.Id});
                        }
                        catch (System.Exception exp)
                        {
                            _log.WriteDebug(LOG_SOURCE, $"BtnNewContact_Click * {exp.Message}");
                        }

                        // create addressbook friend for this contact, if email address exists ... so that outlook autocomplete will work.
                        if (!String.IsNullOrEmpty(contact.EmailAddress))
                        {
                            _log.WriteDebug(LOG_SOURCE, $"BtnNewContact_Click * AddContactItemFromAddressBookEntry(<{contact.FullName}/{contact.EmailAddress}>)");
                            // This call is made on the worker thread, not through the dispatcher.
                            Globals.ThisAddIn.addressBookManager
                                .AddContactItemFromAddressBookEntry(new AddressBookEntry(contact.Created, contact.Id, contact.IsUser, contact.FullName, contact.Company, contact.EmailAddress));
                        }
                    }
                });
            }
            catch (Act.Outlook.WebAPI.Exceptions.WebApiException exp)
            {
                // Exceptions from the awaited Task.Run, such as a failed AddContact call, end up
                // in one of these handlers and are only logged, and the dialog stays open.
                _log.WriteDebug(LOG_SOURCE, $"BtnNewContact_Click @ apiException: {exp.StatusCode} {exp.Message}");
            }
            catch (System.Runtime.InteropServices.COMException exp)
            {
                _log.WriteDebug(LOG_SOURCE, $"CreateContact_Click * COMException: {exp.ErrorCode} {exp.Message}");
            }
            catch (TaskCanceledException)
            {
                _log.WriteDebug(LOG_SOURCE, $"BtnNewContact_Click @ TaskCanceledException: No Token (Task Cancelled)");
            }
            catch (Exception exp)
            {
                _log.WriteDebug(LOG_SOURCE, $"BtnNewContact_Click @ failed: {exp.Message}");
            }

            _log.WriteDebug(LOG_SOURCE, "<<BtnNewContact_Click");
        }

        private void NewContactForSelection(String fullName, String contactId)
        {
            // The tuple has the same (name, id) shape as the list items, so it appears in
            // SelectedContacts like any other chosen contact.
            Tuple<String, String> item = new Tuple<string, string>(fullName, contactId);
            if(chosenlist != null)
            {
                chosenlist.Add(item);
            }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, "BtnOK_Click");
            // Setting DialogResult on a modal window closes it, and ShowDialog returns this value
            // to the caller.
            this.DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, "BtnCancel_Click");
            this.DialogResult = false;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, $"Window_Activated");
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, $"Window_Deactivated");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, ">>Window_Loaded");
            _log.WriteDebug(LOG_SOURCE, "<<Window_Loaded");
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, $"Window_Unloaded");
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, ">>Window_Initialized");

            filterOptions.ForEach(s =>
            {
                // Added in filterOptions order, so a combo index matches the switch cases in both
                // selection handlers.
                cmbFilterOptions.Items.Add(s);
            });

            // Bound here so that both collections are already bound to their list boxes when
            // Window_SourceInitialized fills them.
            lstChooseFrom.ItemsSource = chooseFromList;
            lstSelected.ItemsSource = chosenlist;

            _log.WriteDebug(LOG_SOURCE, "<<Window_Initialized");
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, ">>Window_SourceInitialized");

            // Each company, group and contact is reduced to a (name, id) pair. This is read once
            // each time the dialog's window is created.
            contactViewCompanies = Globals.ThisAddIn.addinAPIHelper.Companies.Select(c => (c.Name, c.Id)).ToList();
            contactViewGroups = Globals.ThisAddIn.addinAPIHelper.Groups.Select(g => (g.Name, g.Id)).ToList();
            contactViewContacts = Globals.ThisAddIn.addinAPIHelper.Contacts.Select(c => (c.FullName, c.Id)).ToList();

            // This raises CmbFilterOptions_SelectionChanged, which fills chooseFromList with all
            // contacts. That must happen before the seeded contacts are matched below, because
            // FindContact searches the items in the available list.
            this.cmbFilterOptions.SelectedIndex = 0;

            // if there are contacts passed by calling program (seeded contacts), 
            // then move them to the chosen list.
            if (seededContacts.Count > 0)
            {
                foreach (var s in seededContacts)
                {
                    var p = this.FindContact(s);
                    if (p != null)
                    {
                        // The tuple taken from the available list is the one moved, so the chosen
                        // entry shows the loaded name even if the seeded name differs.
                        chosenlist.Add(p);
                        chooseFromList.Remove(p);
                    }
                }
            }

            _log.WriteDebug(LOG_SOURCE, "<<Window_SourceInitialized");
        }

        /// <summary>
        /// Scans the items currently visible in the available list and returns the first one whose
        /// id equals the given id, ignoring case. It returns null when nothing matches or the
        /// argument is null.
        /// </summary>
        private Tuple<String, String> FindContact(Tuple<String, String> contact)
        {
            Tuple<String, String> theContact = null;

            if (lstChooseFrom != null)
            {
                if (contact != null)
                {
                    for (int index = 0; index < lstChooseFrom.Items.Count; index++)
                    {
                        var item = lstChooseFrom.Items[index] as Tuple<String, String>;
                        if (String.Compare(item.Item2, contact.Item2, true) == 0)
                        {
                            theContact = item;
                            break;
                        }
                    }
                }
            }
            return theContact;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, ">>Window_ContentRendered");
            _log.WriteDebug(LOG_SOURCE, "<<Window_ContentRendered");
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, $"Window_Closing");
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _log.WriteDebug(LOG_SOURCE, $"Window_Closed");
        }

        private void ReloadComboListBox(Selector list, IEnumerable<(String, String)> items, String noValuesValue = "")
        {
            // Clearing the items resets the selection, which raises the selection handler with
            // index -1 before the new items are added.
            list.Items.Clear();
            foreach (var it in items)
            {
                list.Items.Add(it.ToTuple());
            }
            if (list.Items.Count == 0)
            {
                // A placeholder entry is added only when there are no items and noValuesValue is
                // not empty; the callers here pass "", so an empty list stays empty.
                if (noValuesValue.Any<char>())
                {
                    list.Items.Add(noValuesValue);
                }
            }
            list.SelectedIndex = 0; // first item is always selected
        }

        private void ReloadChooseFromListBox(IEnumerable<(string, string)> items, string noValuesValue = "")
        {
            // Replaces the available contents in place, so the binding set in Window_Initialized
            // stays valid.
            chooseFromList.Clear();
            foreach (var it in items)
            {
                chooseFromList.Add(it.ToTuple());
            }
            // Preselecting the first contact lets the single Add button act at once without a
            // click in the list.
            lstChooseFrom.SelectedIndex = 0; // first item is always selected
        }

        /// <summary>
        /// The loop always takes the first selected item. Removing it from chooseFromList also drops
        /// it from SelectedItems, so the count goes down each pass until the selection is empty.
        /// </summary>
        private void MoveToSelected()
        {
            while (lstChooseFrom.SelectedItems.Count > 0)
            {
                var q = lstChooseFrom.SelectedItems[0] as Tuple<String, String>;
                // A contact already chosen from another view is not listed twice.
                if (!chosenlist.Contains(q))
                    chosenlist.Add(q);
                // The moved contact leaves the available list even when an equal tuple was already
                // chosen. Tuples compare by their name and id values.
                chooseFromList.Remove(q);
            }
        }

        /// <summary>
        /// Same loop as MoveToSelected in reverse. Each removal from chosenlist drops the item from
        /// SelectedItems, so the loop ends when the selection is empty.
        /// </summary>
        private void MoveFromSelected()
        {
            while (lstSelected.SelectedItems.Count > 0)
            {
                var q = lstSelected.SelectedItems[0] as Tuple<String, String>;
                // Returned contacts are appended to the end of the available list, whatever view
                // they came from, and stay there until the next reload.
                chooseFromList.Add(q);
                chosenlist.Remove(q);
            }
        }

        private void txtLookFor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-runs ContactFilter over the available list with the new search text. The chosen
            // list has no filter and is not affected.
            CollectionViewSource.GetDefaultView(lstChooseFrom.ItemsSource).Refresh();
        }
    }
}
