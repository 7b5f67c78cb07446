/*
 * Backs an address-book dialog that lists contacts from a web API, either through a paged,
 * filtered search or as the members of a chosen group. The user gathers contacts into the Selected
 * list or into the To, Cc and Bcc strings. The view supplies GetSelectedItemsCallback to report
 * which rows are highlighted, and the close and cancel callbacks that end the dialog. Constructing
 * with a mail item seeds the three address strings from its recipients; DoOk writes them back, or
 * for an appointment adds the gathered contacts as recipients, and then releases the COM item.
 * Group lists are filled through the dispatcher captured at construction.
 */
using Act.Outlook.WebAPI;
using Act.Outlook.WebAPI.Contracts;
using Act.Outlook.WebAPI.Repository;
using DalviDor.Annotations;
using DalviDor.Services;
using DalviDor.Services.Types;
using DalviDor.WPF;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace DalviDor.Dialogs
{
    /// <summary>
    /// Setters return early when the value is unchanged, so PropertyChanged fires only on real
    /// changes; some setters also call CommandManager.InvalidateRequerySuggested so button
    /// enablement is rechecked.
    /// </summary>
    public class ActAddressBookViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used only by ExecuteSearchInternal for the paged contact query; group members come from
        /// IGroupsClient instead.
        /// </summary>
        private readonly IApiClient _client;
        private readonly ILogSupport _logSupport;
        private string _searchValue;
        /// <summary>
        /// The Outlook item passed to the item constructor, or null for a plain contact picker; it
        /// is read when seeding addresses and written and released in DoOk.
        /// </summary>
        private object _item;
        private string _toAddresses;
        private string _ccAddresses;
        private string _bccAddresses;
        private SearchBy _fieldSearchBy;
        private Contact _selectedContact;
        private bool _isEmailCompose;
        private bool _isContactPicker;

        public BindingList<GroupItem> Groups { get; set; }

        public bool IsGroupView
        {
            get { return _isGroupView; }
            set
            {
                if (_isGroupView == value) return;
                _isGroupView = value;
                // Groups are fetched only the first time group view is switched on; later toggles
                // reuse the filled Groups list.
                if (_isGroupView && !_groupsSearched)
                {
                    // LoadGroups runs on a pool thread, so it cannot touch the bound list
                    // directly.
                    Task.Run(LoadGroups);
                }
                if (IsGroupView)
                    _currentPage = 0;

                OnPropertyChanged();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public bool IsSearchView
        {
            get { return _isSearchView; }
            set
            {
                if (_isSearchView == value) return;
                _isSearchView = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Copies the group service's groups into Groups as name and id pairs, adding them inside a
        /// dispatcher Invoke so the bound list changes on the thread that built this view model.
        /// </summary>
        private async Task LoadGroups()
        {
            var groupService = ServiceContainer.Current.Get<IGroupService>();
            // Set before the copy starts, so switching group view off and on again does not start
            // a second load.
            _groupsSearched = true;
            _UIDispatcher.Invoke(() =>
            {
                foreach (var item in groupService.Groups)
                {
                    Groups.Add(new GroupItem() { Name = item.Name, Id = item.Id });
                }
            });
        }

        public GroupItem SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                if (_selectedGroup == value) return;
                _selectedGroup = value;
                // Members are fetched only for a non-null group while searching by group; clearing
                // the selection to null leaves Contacts as it is.
                if (_selectedGroup != null && FieldSearchBy == SearchBy.Group)
                    _UIDispatcher.InvokeAsync(() => SetGroup(_selectedGroup.Id));

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Replaces Contacts with the members of one group when the call returns OK; a null
        /// response or any other status leaves the list unchanged, and PageCount is not touched.
        /// </summary>
        private async Task SetGroup(string groupId)
        {
            var query = ServiceContainer.Current.Get<IGroupsClient>();
            var response = await query.ContactsGetAsync(groupId);

            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                Contacts.Clear();
                foreach (var c in response.Result)
                    Contacts.Add(c);
            }
        }

        /// <summary>
        /// Keeps IsContactPicker and IsEmailCompose derived from one mode, so at most one of them
        /// is true.
        /// </summary>
        private ViewMode Mode
        {
            get { return _mode; }
            set
            {
                if (_mode == value) return;
                _mode = value;
                IsContactPicker = _mode == ViewMode.ContactPicker;
                IsEmailCompose = _mode == ViewMode.EmailCompose;
                OnPropertyChanged();
            }
        }

        public Contact SelectedContact
        {
            get { return _selectedContact; }
            set
            {
                if (_selectedContact == value) return;
                _selectedContact = value;
                OnPropertyChanged();
                // Requery lets RemoveSelectedContactCommand re-evaluate CanRemoveContact, which
                // depends on this value.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public BindingList<Contact> Contacts { get; set; }
        public BindingList<Contact> Selected { get; set; }

        public SearchBy FieldSearchBy
        {
            get { return _fieldSearchBy; }
            set
            {
                if (_fieldSearchBy == value) return;
                // Moving into or out of group mode empties Contacts, the search text and the group
                // choice, because results from one mode do not apply to the other. Moves between
                // the non-group fields keep the current results.
                if (value == SearchBy.Group || _fieldSearchBy == SearchBy.Group)
                {
                    Contacts.Clear();
                    SearchValue = string.Empty;
                    SelectedGroup = null;
                }
                _fieldSearchBy = value;
                // IsGroupView may start the one-time group load; IsSearchView is always set to its
                // opposite here.
                IsGroupView = _fieldSearchBy == SearchBy.Group;
                IsSearchView = !IsGroupView;
                OnPropertyChanged();
            }
        }

        public string ToAddresses
        {
            get { return _toAddresses; }
            set
            {
                if (_toAddresses == value) return;
                _toAddresses = value;
                OnPropertyChanged();
            }
        }

        public string CcAddresses
        {
            get { return _ccAddresses; }
            set
            {
                if (_ccAddresses == value) return;
                _ccAddresses = value;
                OnPropertyChanged();
            }
        }

        public string BccAddresses
        {
            get { return _bccAddresses; }
            set
            {
                if (_bccAddresses == value) return;
                _bccAddresses = value;
                OnPropertyChanged();
            }
        }

        public ICommand DoSearch { get; set; }
        public ICommand AddSelectedToItems { get; set; }
        public ICommand AddSelectedCcItems { get; set; }
        public ICommand AddSelectedBccItems { get; set; }
        public ICommand ClearToCommand { get; set; }
        public ICommand ClearCcCommand { get; set; }
        public ICommand ClearBccCommand { get; set; }

        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public ICommand AddSelectedContactCommand { get; set; }
        public ICommand RemoveSelectedContactCommand { get; set; }
        public ICommand MovePreviousCommand { get; set; }
        public ICommand MoveNextCommand { get; set; }

        /// <summary>
        /// _currentPage counts from 1 and _pageSize is the number of rows per request; together
        /// they give the Skip value for the query.
        /// </summary>
        private int _currentPage = 1;
        private int _pageSize = 100;
        private readonly bool _canMoveNext = true;

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                // Values at or above PageCount clamp to it. With PageCount 5, setting 9 gives 5.
                // Page 0, and a PageCount of 0 before anything was found, give page 1.
                if (value == _currentPage) return;
                if (value == 0)
                    value = 1;
                if (value < PageCount)
                    _currentPage = value;
                else
                    _currentPage = Math.Max(PageCount, 1);
                OnPropertyChanged();
            }
        }

        private bool CanMovePrevious(object context)
        {
            return _currentPage > 0;
        }

        /// <summary>
        /// Goes back one page only while above page 1. The field is changed directly, bypassing the
        /// CurrentPage setter's clamping, so the change event is raised by hand after the search.
        /// </summary>
        private async void MovePrevious(object context)
        {
            if (_currentPage > 1)
            {
                _currentPage--;
                await ExecuteSearchInternal();
                CommandManager.InvalidateRequerySuggested();
                OnPropertyChanged("CurrentPage");
            }
        }

        public bool CanMoveNext(object context)
        {
            return _canMoveNext;
        }

        /// <summary>
        /// Has no upper bound of its own. Going past the last page makes ExecuteSearchInternal find
        /// no rows and step back through MovePrevious.
        /// </summary>
        public async void MoveNext(object context)
        {
            _currentPage++;
            await ExecuteSearchInternal();
            CommandManager.InvalidateRequerySuggested();
            OnPropertyChanged("CurrentPage");
        }

        public bool CanOk(object context)
        {
            return true;
        }

        /// <summary>
        /// Applies the dialog's result to the Outlook item, releases it and asks the view to close.
        /// </summary>
        public void DoOk(object context)
        {
            if (_item != null)
            {
                // For mail, the three address strings replace the item's To, CC and BCC fields
                // entirely, including any addresses the user removed in the dialog.
                if (_item is MailItem)
                {
                    var mailItem = _item as MailItem;
                    mailItem.To = _toAddresses;
                    mailItem.CC = _ccAddresses;
                    mailItem.BCC = _bccAddresses;
                }
                else if (_item is AppointmentItem && Selected != null && Selected.Count > 0)
                {
                    var appointment = _item as AppointmentItem;
                    // With no existing recipients, every selected address is added without any
                    // comparison.
                    if (appointment.Recipients.Count == 0)
                    {
                        foreach (var contact in Selected)
                        {
                            appointment.Recipients.Add(contact.EmailAddress);
                        }
                    }
                    else
                    {
                        foreach (var item in Selected)
                        {
                            var addfound = false;
                            for (var i = 1; i <= appointment.Recipients.Count; i++)
                            {
                                var recipient = appointment.Recipients[i];
                                if ((string.Compare(recipient.Address, item.EmailAddress, StringComparison.OrdinalIgnoreCase) == 0) ||
                                    (string.Compare(recipient.Name, item.EmailAddress, StringComparison.OrdinalIgnoreCase) == 0))
                                {
                                    addfound = true;
                                    // Each recipient taken from the collection is released, either
                                    // here before breaking out or at the end of its iteration.
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(recipient);
                                    break;
                                }
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(recipient);
                            }

                            if (!addfound)
                            {
                                appointment.Recipients.Add(item.EmailAddress);
                            }
                        }
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(appointment);
                }
            }
            // After this the item must not be used again.
            if (_item != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_item);

            CloseRequestCallback?.Invoke();
        }

        private string MergeAddresses(string selectedAddresses, string mailItemAddresses)
        {
            var allAddresses = new List<string>();

            if (!string.IsNullOrEmpty(selectedAddresses))
            {
                allAddresses.AddRange(selectedAddresses.Split(';'));
            }

            if (string.IsNullOrEmpty(mailItemAddresses))
                return string.Join(";", allAddresses);

            foreach (var s in mailItemAddresses.Split())
            {
                if (!allAddresses.Contains(s))
                    allAddresses.Add(s);
            }
            return string.Join(";", allAddresses);
        }

        public bool CanCancel(object cancel)
        {
            return true;
        }

        /// <summary>
        /// Cancelling leaves the Outlook item unchanged and only invokes the cancel callback.
        /// </summary>
        public void DoCancel(object context)
        {
            CancelRequestCallback?.Invoke();
        }

        /// <summary>
        /// Must be set by the view before any add command runs; AddSelectedToEmail and
        /// DoAddSelectedContact call it without a null check.
        /// </summary>
        public Func<List<Contact>> GetSelectedItemsCallback { get; set; }
        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                if (value == _searchValue) return;
                _searchValue = value;
                OnPropertyChanged();
            }
        }
        public Action CancelRequestCallback { get; set; }
        public Action CloseRequestCallback { get; set; }

        /// <summary>
        /// Binds each command to its handler; the search command is the async variant so the query
        /// can be awaited.
        /// </summary>
        private void ConfigureCommands()
        {
            DoSearch = new CommandBaseAsync(CanDoSearch, ExecuteSearch);
            AddSelectedToItems = new CommandBase(CanAddToAddress, AddToAddress);
            AddSelectedCcItems = new CommandBase(CanAddCcAddress, AddCcAddress);
            AddSelectedBccItems = new CommandBase(CanAddBccAddress, AddBccAddress);
            ClearToCommand = new CommandBase(c => true, c => ToAddresses = string.Empty);
            ClearCcCommand = new CommandBase(c => true, c => CcAddresses = string.Empty);
            ClearBccCommand = new CommandBase(c => true, c => BccAddresses = string.Empty);

            OKCommand = new CommandBase(CanOk, DoOk);
            CancelCommand = new CommandBase(CanCancel, DoCancel);
            AddSelectedContactCommand = new CommandBase(CanAddSelectedContact, DoAddSelectedContact);
            RemoveSelectedContactCommand = new CommandBase(CanRemoveContact, DoRemoveContact);
            MovePreviousCommand = new CommandBase(CanMovePrevious, MovePrevious);
            MoveNextCommand = new CommandBase(CanMoveNext, MoveNext);
        }

        /// <summary>
        /// Picker-only construction with no Outlook item; the chained parameterless constructor
        /// runs first, so Groups and the commands already exist.
        /// </summary>
        public ActAddressBookViewModel(IApiClient client, ILogSupport logSupport) : this()
        {
            _client = client;
            _logSupport = logSupport;
            Contacts = new BindingList<Contact>();
            Selected = new BindingList<Contact>();
            Mode = ViewMode.ContactPicker;
        }

        /// <summary>
        /// Stores the item and, for a mail item, switches to compose mode and seeds the address
        /// strings; any other item stays in contact picker mode.
        /// </summary>
        public ActAddressBookViewModel(IApiClient client, ILogSupport logSupport, object item) : this()
        {
            _client = client;
            _logSupport = logSupport;
            Contacts = new BindingList<Contact>();
            Selected = new BindingList<Contact>();
            Mode = ViewMode.ContactPicker;

            if (item != null)
            {
                _item = item;
                if (_item is MailItem)
                {
                    Mode = ViewMode.EmailCompose;
                    var mail = _item as MailItem;
                    var toaddresses = new List<string>();
                    var ccaddresses = new List<string>();
                    var bccaddresses = new List<string>();

                    // Addresses are sorted by recipient type, and types other than To, CC and BCC
                    // are skipped. Two To recipients a@x and b@x give ToAddresses "a@x;b@x".
                    foreach (Recipient recipient in mail.Recipients)
                    {
                        var addressType = (OlMailRecipientType)recipient.Type;
                        switch (addressType)
                        {
                            case OlMailRecipientType.olTo:
                                toaddresses.Add(recipient.Address);
                                break;
                            case OlMailRecipientType.olCC:
                                ccaddresses.Add(recipient.Address);
                                break;
                            case OlMailRecipientType.olBCC:
                                bccaddresses.Add(recipient.Address);
                                break;
                        }
                    }

                    ToAddresses = string.Join(";", toaddresses);
                    CcAddresses = string.Join(";", ccaddresses);
                    BccAddresses = string.Join(";", bccaddresses);
                }
            }
        }

        public bool IsEmailCompose
        {
            get { return _isEmailCompose; }
            set
            {
                if (_isEmailCompose == value) return;
                _isEmailCompose = value;
                OnPropertyChanged();
            }
        }

        public bool IsContactPicker
        {
            get { return _isContactPicker; }
            set
            {
                if (_isContactPicker == value) return;
                _isContactPicker = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Captures the dispatcher of the calling thread for later group updates, so the view model
        /// must be built on the UI thread.
        /// </summary>
        public ActAddressBookViewModel()
        {
            IsSearchView = true;
            Groups = new BindingList<GroupItem>();
            ConfigureCommands();
            _UIDispatcher = Dispatcher.CurrentDispatcher;
        }

        private bool CanAddToAddress(object context)
        {
            return true;
        }

        private void AddToAddress(object context)
        {
            AddSelectedToEmail(EmailTarget.To);
        }

        private bool CanAddCcAddress(object context)
        {
            return true;
        }

        private void AddCcAddress(object context)
        {
            AddSelectedToEmail(EmailTarget.CC);
        }

        private bool CanAddBccAddress(object context)
        {
            return true;
        }

        private void AddBccAddress(object context)
        {
            AddSelectedToEmail(EmailTarget.BCC);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters pass nothing;
        /// MovePrevious and MoveNext name "CurrentPage" because they change the field outside its
        /// setter.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool CanDoSearch(object context)
        {
            return true;
        }

        /// <summary>
        /// A new search always starts again at page 1, going through the CurrentPage setter.
        /// </summary>
        public async Task ExecuteSearch(object context)
        {
            CurrentPage = 1;
            await ExecuteSearchInternal();
        }

        /// <summary>
        /// Queries one page of contacts ordered by full name, filtered by the search text when
        /// there is one, and replaces Contacts with the result.
        /// </summary>
        public async Task ExecuteSearchInternal()
        {
            // Skip is computed from the page number: page 3 with page size 100 gives Skip 200 and
            // Top 100.
            var queryOptions = new QueryOptions()
            {
                OrderBy = "fullName",
                Top = _pageSize,
                Skip = (_currentPage - 1) * _pageSize
            };

            if (!string.IsNullOrEmpty(SearchValue))
            {
                // Name searches fullName, Company searches company, and any other choice searches
                // emailAddress.
                var searchField = FieldSearchBy == SearchBy.Name ? "fullName" : FieldSearchBy == SearchBy.Company ? "company" : "emailAddress";

                // Both branches exclude contacts that have no email address, since every listed
                // contact must be usable as a recipient.
                queryOptions.Filter = OData.And(
                  OData.Contains(searchField, SearchValue),
                  OData.NotEqual("emailAddress", null)
                  ).Render();
            }
            else
            {
                queryOptions.Filter = OData.NotEqual("emailAddress", null).Render();
            }

            try
            {
                var response = await _client.ContactsGetAsync(queryOptions);
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    // PageCount comes from the server response, and the CurrentPage setter clamps
                    // against it.
                    PageCount = response.Pages;
                    Contacts.Clear();
                    foreach (var c in response.Result)
                        Contacts.Add(c);
                }
            }
            catch (Exception ex)
            {
                _logSupport.LogError(ex, "ExecuteSearchInternal");
            }

            // An empty page steps back one page and searches again, repeating until a page has
            // rows or page 1 is reached.
            if (_currentPage > 0 && Contacts.Count == 0)
                MovePrevious(null);
        }

        private ViewMode _mode;
        private int _pageCount;
        private GroupItem _selectedGroup;
        private bool _isGroupView;
        private bool _groupsSearched;
        private Dispatcher _UIDispatcher;
        private bool _isSearchView;

        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                if (_pageCount == value) return;
                _pageCount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Appends the highlighted contacts' emails to the chosen address string. It splits the
        /// string on ';', skips exact duplicates (the comparison is case-sensitive) and joins the
        /// result back. "a@x;b@x" plus b@x and c@x gives "a@x;b@x;c@x".
        /// </summary>
        private void AddSelectedToEmail(EmailTarget target)
        {
            var selected = GetSelectedItemsCallback();
            if (selected == null || selected.Count == 0)
                return;

            string val = string.Empty;
            switch (target)
            {
                case EmailTarget.To:
                    val = ToAddresses;
                    break;
                case EmailTarget.BCC:
                    val = BccAddresses;
                    break;
                case EmailTarget.CC:
                    val = CcAddresses;
                    break;
            }

            var temp = (!string.IsNullOrEmpty(val)) ? val.Split(';').ToList() : new List<string>();

            foreach (var contact in selected)
            {
                if (!temp.Contains(contact.EmailAddress))
                    temp.Add(contact.EmailAddress);
            }

            switch (target)
            {
                case EmailTarget.To:
                    ToAddresses = string.Join(";", temp);
                    break;
                case EmailTarget.BCC:
                    BccAddresses = string.Join(";", temp);
                    break;
                case EmailTarget.CC:
                    CcAddresses = string.Join(";", temp);
                    break;
            }
        }

        public bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Runs the first search with the current search text, which is empty at startup, so page 1
        /// lists all contacts with an email address.
        /// </summary>
        public async Task Preload()
        {
            await ExecuteSearch(null);
        }

        public bool CanAddSelectedContact(object context)
        {
            return true;
        }

        /// <summary>
        /// Adds highlighted contacts to Selected, skipping any whose Id is already there, so
        /// repeating the add never duplicates an entry.
        /// </summary>
        public void DoAddSelectedContact(object context)
        {
            var currentSelected = GetSelectedItemsCallback.Invoke();
            if (currentSelected != null && currentSelected.Count > 0)
            {
                foreach (var contact in currentSelected)
                {
                    if (Selected.FirstOrDefault(c => c.Id == contact.Id) == null)
                        Selected.Add(contact);
                }
            }
        }

        public bool CanRemoveContact(object context)
        {
            return _selectedContact != null;
        }

        /// <summary>
        /// Removes the contact highlighted in the Selected list, which the view reports through
        /// SelectedContact.
        /// </summary>
        public void DoRemoveContact(object context)
        {
            if (_selectedContact != null)
            {
                Selected.Remove(_selectedContact);
            }
        }

        /// <summary>
        /// Turns off both mode flags without changing the private mode value.
        /// </summary>
        public void HideSelectors()
        {
            IsContactPicker = false;
            IsEmailCompose = false;
        }
    }
}
