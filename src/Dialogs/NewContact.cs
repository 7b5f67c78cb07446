/*
 * Lets the user fill in a new contact, prefilled with an email address and display name, and
 * writes it to the database picked in a dropdown. The constructor fills the dropdown and records
 * the selection in currentDB. Display builds a framework and an empty contact through
 * CreateContact; on a logon failure it offers to reconfigure the address books and retries, then
 * shows the dialog as a modal window. Changing the dropdown throws the framework and contact away
 * and rebuilds them for the new database, falling back to currentDB if the logon fails. OK copies
 * the text boxes into contact fields, runs the duplicate check, and either saves the contact or
 * hands the typed address back through dupesList. m_framework and m_contact are shared by all of
 * these paths, and Cleanup releases them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Outlook.Service.Desktop;
using Act.Outlook.Service.Interfaces;
using Act.Shared.Collections;
using Act.Shared.Win32;
using ActOutlook90;
using DalviDor.Classes;
using DalviDor.Controls;

namespace DalviDor.Dialogs
{
    public partial class NewContact : Form
    {
        #region Members

        /// <summary>
        /// Set only by btnOK_Click when the duplicate check finds matches: it then holds one
        /// AddressStruct with the typed email and name, and the contact is not saved.
        /// </summary>
        public List<object> dupesList;
        /// <summary>
        /// Created lazily by CreateContact and reused across retries. DisposeContactAndFramework
        /// disposes it and sets it to null, so the next CreateContact builds a fresh one.
        /// </summary>
        public ActFramework m_framework = null;
        /// <summary>
        /// Filled by FrameworkHelper.CreateContact through a ref argument. Null means no contact
        /// exists yet for the current selection; CreateContact does nothing while it is non-null.
        /// </summary>
        Contact m_contact = null;
        /// <summary>
        /// The last dropdown item for which a contact was created, or the initial selection. The
        /// selection-change handler falls back to it when a logon fails and is not fixed.
        /// </summary>
        ABDatabaseItem currentDB;

        #endregion

        #region Constructors

        public NewContact()
        {
            InitializeComponent();

            // The handler is detached while the dropdown is filled, so loading it does not create
            // a framework and contact before Display runs. It is reattached afterwards.
            this.selectActDatabaseControl.SelectedIndexChanged -= selectActDatabaseControl_SelectedIndexChanged;
            DatabaseControlHelper.LoadControl(this.selectActDatabaseControl);
            this.selectActDatabaseControl.SelectedIndexChanged += selectActDatabaseControl_SelectedIndexChanged;
            // This is a direct cast: a null selection gives a null currentDB, but an item of
            // another type would throw InvalidCastException.
            currentDB = (ABDatabaseItem)selectActDatabaseControl.SelectedItem;

        }

        #endregion

        #region Methods



        /// <summary>
        /// Opens the NewContact dialog with the email address and display name populated. 
        /// </summary>
        /// <param name="winHandle"></param>
        /// <param name="address"></param>
        public void Display(nint winHandle, AddressStruct address)
        {
            try
            {
                // Wraps the native handle so it can own the message boxes and act as the parent
                // passed to CreateContact.
                var win = new ExternalWindow(winHandle);

                txtEmail.Text = address.EmailAddress;
                txtContact.Text = address.DisplayName;
                StartPosition = FormStartPosition.CenterParent;

                // Retries until a contact exists. Only InvalidLogonException is handled here. Any
                // other exception from CreateContact reaches the outer empty catch, so the dialog
                // is never shown.
                if (this.m_contact == null)
                {
                    var success = false;
                    while (!success)
                    {
                        try
                        {
                            this.CreateContact(win);
                            success = true;
                        }
                        catch (InvalidLogonException)
                        {
                            var currentConnection = this.selectActDatabaseControl.SelectedItem as ABDatabaseItem;

                            // The Yes button is the default. Answering No leaves without showing
                            // the dialog.
                            if (DialogResult.No == MessageBox.Show(win, GlobalResource.InvalidLogonCorrectPrompt, GlobalResource.ACT, MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                            MessageBoxDefaultButton.Button1))
                            {
                                return;
                            }
                            // On success the dropdown is reloaded and reselected. Because
                            // m_contact is still null, the next pass calls CreateContact against
                            // the new selection and reuses the existing framework.
                            if (!ConfigureAddressBooks(win, currentConnection))
                            {
                                return;
                            }
                        }
                    }
                }

                // only after contact is valid
                if (this.m_contact != null)
                {
                    // Update the Is private flag here
                    this.cbPrivate.Checked = this.m_contact.AccessType == AccessType.Private;
                }

                // A second ExternalWindow on the same handle becomes the modal owner. The dialog
                // result is not read here.
                this.ShowDialog(new ExternalWindow(winHandle));
            }
            catch (Exception)
            {
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            
        }


        /// <summary>
        /// Handles the event of hitting ok on the NewContact dialog. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // When there is no contact, nothing is written, but DialogResult is still set to OK at
            // the end.
            if (m_contact != null)
            {
                m_contact.FullName = txtContact.Text;

                // look up the contactfields from Act, if its there its a standard field
                try
                {
                    // Each field is looked up by its table and column name. If this database does
                    // not know a descriptor, the caught MutableEntityMetaDataArgumentException
                    // skips only that field. SetFieldValue then swallows any error from the write
                    // itself, so one bad field never stops the others.
                    ContactFieldDescriptor field1 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.BUSINESS_EMAIL", true);
                    this.SetFieldValue(field1, txtEmail.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {

                }

                try
                {
                    ContactFieldDescriptor field2 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.BUSINESS_CITY", true);
                    this.SetFieldValue(field2, txtCity.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {

                }

                try
                {
                    ContactFieldDescriptor field3 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.BUSINESS_PHONE", true);
                    this.SetFieldValue(field3, txtPhone.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {

                }

                try
                {
                    ContactFieldDescriptor field4 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.BUSINESS_SUFFIX", true);
                    // The extension box is written to the BUSINESS_SUFFIX field.
                    this.SetFieldValue(field4, txtExt.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {
                }

                try
                {
                    ContactFieldDescriptor field5 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.JOBTITLE", true);
                    this.SetFieldValue(field5, txtTitle.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {
                }

                try
                {
                    ContactFieldDescriptor field6 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.BUSINESS_POSTALCODE", true);
                    this.SetFieldValue(field6, txtZipCode.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {
                }

                try
                {
                    ContactFieldDescriptor field7 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.BUSINESS_STATE", true);
                    this.SetFieldValue(field7, txtState.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {
                }

                try
                {
                    ContactFieldDescriptor field8 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.BUSINESS_LINE1", true);
                    this.SetFieldValue(field8, txtAddress1.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {
                }

                try
                {
                    ContactFieldDescriptor field9 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.BUSINESS_LINE2", true);
                    this.SetFieldValue(field9, txtAddress2.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {
                }

                try
                {
                    ContactFieldDescriptor field10 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.BUSINESS_LINE3", true);
                    this.SetFieldValue(field10, txtAddress3.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {
                }

                try
                {
                    ContactFieldDescriptor field11 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.COMPANYNAME", true);
                    this.SetFieldValue(field11, txtCompany.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {
                }

                try
                {
                    ContactFieldDescriptor field12 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.MOBILE_PHONE", true);
                    this.SetFieldValue(field12, txtMobile.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {

                }

                try
                {
                    ContactFieldDescriptor field13 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FAX_PHONE", true);
                    this.SetFieldValue(field13, txtFax.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {
                }

                try
                {
                    ContactFieldDescriptor field14 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.CONTACTWEBADDRESS", true);
                    this.SetFieldValue(field14, txtWebSite.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {
                }

                try
                {
                    ContactFieldDescriptor field15 = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.BUSINESS_COUNTRYNAME", true);
                    this.SetFieldValue(field15, txtCountry.Text);
                }
                catch (MutableEntityMetaDataArgumentException)
                {
                }
                
                // Only the fully Checked state means private; an Indeterminate box is saved as
                // Public.
                bool check = this.cbPrivate.CheckState == CheckState.Checked;
                this.m_contact.AccessType = check ? AccessType.Private : AccessType.Public;

                // Duplicate checking is governed by the user preference
                // GENERAL/DUPLICATECHECKING/ENABLE. When it is off, totalDupes stays 0 and the
                // contact is always saved.
                bool bDupeCheck = m_framework.Preferences.UserPreferences.GetBoolValue(
                            "GENERAL/DUPLICATECHECKING/ENABLE", true, true);
                int totalDupes = 0;
                ContactList dupesFound = null;
                if (bDupeCheck)
                {
                    // Runs against the unsaved contact, before Update, so any existing matches are
                    // found first.
                    dupesFound = m_framework.Contacts.GetDuplicateContacts(m_contact, true);
                    totalDupes = dupesFound.Count;  //Count dupes before submiting
                }

                // For example, two matches give totalDupes = 2: Update is skipped and only the
                // email and name go back through dupesList. With 0 matches the contact is saved.
                if (totalDupes > 0)
                {
                    var outAddress = new AddressStruct
                    {
                        EmailAddress = txtEmail.Text,
                        DisplayName = txtContact.Text
                    };

                    dupesList = new List<object> { outAddress };
                }
                else
                {
                    m_contact.Update(); //Write Contact to Act
                }


                // The chosen database is remembered as the default (unnamed) value of the key,
                // since the value name is an empty string. This happens whether or not the contact
                // was saved, but only for a valid item.
                var currentDatabaseItem = this.selectActDatabaseControl.SelectedItem as ABDatabaseItem;

                if (currentDatabaseItem != null && currentDatabaseItem.IsValid)
                {
                    using (var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Act\\OutlookAddressBooks", true))
                    {
                        regKey.SetValue(string.Empty, currentDatabaseItem.RegistryKey);
                    }
                }
            }

            // Make the dialog look like it succeeded
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Handles the event of changing which Act database we are pulling our contact from
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void selectActDatabaseControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The old framework belongs to the previous database, so it is released and
            // CreateContact builds a new one for the new selection.
            this.DisposeContactAndFramework();

            var success = false;
            // On a failed login with no fix, fall back to the last database that worked and retry.
            // If there is none, or it can no longer be found, the dialog closes.
            while (!success)
            {
                try
                {
                    // The form itself is the parent for any message boxes, since the dialog is
                    // already showing.
                    this.CreateContact(this);
                    success = true;
                }
                catch (InvalidLogonException)
                {
                    // If the user declines or reconfiguring fails, the last working database is
                    // reselected and the loop retries with it. With no such database, or none
                    // matching in the list, the form closes.
                    if (!this.PromptAndUpdateAddressBooks(this, this.selectActDatabaseControl.SelectedItem as ABDatabaseItem))
                    {
                        if (currentDB == null || !this.SelectAddressbook(this.currentDB))
                        {
                            this.Close();
                            return;
                        }
                    }
                }
            }
            // Refresh the contact on the dialog
            if (this.m_contact != null)
            {
                // Update the Is private flag here
                this.cbPrivate.Checked = this.m_contact.AccessType == AccessType.Private;
            }
        }


        /// <summary>
        /// The framework is disposed, but the contact is only dropped. Both end up null, which is
        /// the state CreateContact needs in order to rebuild.
        /// </summary>
        private void DisposeContactAndFramework()
        {
            if (this.m_framework != null)
            {
                this.m_framework.Dispose();
                this.m_framework = null;
            }

            if (this.m_contact != null)
            {
                this.m_contact = null;
            }

        }

        /// <summary>
        /// Dispose(bool) below does not release the framework; callers use this separate call for
        /// that.
        /// </summary>
        public void Cleanup()
        {
            this.DisposeContactAndFramework();
        }

        /// <summary>
        /// Creates the current contact.
        /// </summary>
        private void CreateContact(IWin32Window parentWindow)
        {

            // Does nothing while a contact exists; callers clear it first through
            // DisposeContactAndFramework.
            if (this.m_contact == null)
            {

                if (this.m_framework == null)
                {
                    // Created once and then kept. A later call after a failed logon reuses this
                    // instance with a new helper.
                    this.m_framework = new ActFramework();
                    this.m_framework.WriteOutPrefs = false;

                }

                // Each exit disposes the helper: every catch disposes it before rethrowing, and
                // the success path disposes it after the try.
                var helper = new FrameworkHelper(m_framework);
                ABDatabaseItem dbi = null;
                try
                {
                    dbi = this.selectActDatabaseControl.SelectedItem as ABDatabaseItem;
                    // An empty selection is raised as PADObjectException, so it gets the same
                    // PADObject message box as a bad database file.
                    if (dbi == null)
                        throw new PADObjectException(string.Empty);
                    helper.CreateContact(dbi.UserName, dbi.Password, dbi.Host, dbi.Database, ref this.m_contact);
                    // Updated only after a successful creation, so currentDB always names a
                    // database that worked.
                    this.currentDB = dbi;
                }
                catch (PendingLockDatabaseException plde)
                {
                    MessageBox.Show(parentWindow, GlobalResource.LockedDatabase, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    helper.Dispose();
                    throw plde;
                }
                catch (LockedDatabaseException lde)
                {
                    MessageBox.Show(parentWindow, GlobalResource.LockedDatabase, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    helper.Dispose();
                    throw lde;
                }
                catch (PADObjectException paObex)
                {
                    MessageBox.Show(parentWindow, GlobalResource.PADObject, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    helper.Dispose();
                    throw paObex;
                }
                catch (InvalidLogonException inlog)
                {
                    // No message box here: both callers catch this exception and ask whether to
                    // reconfigure the address books instead.
                    helper.Dispose();
                    throw inlog;
                }     
                catch (SchemaVersionMismatchException version)
                {
                    MessageBox.Show(parentWindow, GlobalResource.SchemaVersionMismatch, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    helper.Dispose();
                    throw version;
                }
                catch (PermissionDeniedException p)
                {
                    MessageBox.Show(parentWindow, GlobalResource.PermissionDenied, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    helper.Dispose();
                    throw p;
                }
                catch (Exception ex)
                {
                    // Other failures are rethrown silently, after the helper is released.
                    helper.Dispose();
                    throw ex;
                }

                helper.Dispose();
            }
        }



        protected IOutlookAddressBookService AddressBookService
        {
            get
            {
                // Resolved from the service provider on every access, not cached.
                return (IOutlookAddressBookService)Services.GetServiceProvider().GetService(typeof(IOutlookAddressBookService));
            }
        }
        private bool PromptAndUpdateAddressBooks(IWin32Window parent, ABDatabaseItem dbi)
        {
            // Returns true only when the user answers Yes and ConfigureAddressBooks succeeds.
            if (DialogResult.Yes == MessageBox.Show(parent, GlobalResource.InvalidLogonCorrectPrompt,
                GlobalResource.ACT, MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1))
            {
                return (this.ConfigureAddressBooks(parent, dbi));
            }
            return (false);
        }

        private bool ConfigureAddressBooks(IWin32Window parent, ABDatabaseItem dbi)
        {
           // Opens the address-book configuration. If none exist afterwards, the method returns
           // false before the dropdown is touched.
           OutlookAddressBook.ConfigureAddressBooks(parent, false);
            if (AddressBookService.AddressBooks == null || AddressBookService.AddressBooks.Count.Equals(0))
            {
                return false;
            }
            try
            {
                // Get the databases out of the address books
                this.selectActDatabaseControl.SelectedIndexChanged -= selectActDatabaseControl_SelectedIndexChanged;
                // The handler is detached before the reload so that refilling and reselecting the
                // dropdown does not recreate the contact. The finally block reattaches it on every
                // path through the try.
                DatabaseControlHelper.LoadControl(this.selectActDatabaseControl);

                // Replace the previously selected database back into the dropdown (always try for the previously selected AB first)
                if (this.SelectAddressbook(dbi) || this.currentDB == dbi)
                {
                    return (true);
                }

                // The fallback order is dbi, then currentDB, then the first item in the list. If
                // currentDB is null, the method ends with false even when the list has items.
                if (this.currentDB != null && !this.SelectAddressbook(this.currentDB))
                {
                    if (selectActDatabaseControl.GetItems().Count > 0)
                    {
                        //in case of select previous addressbook is not among list select 1st db in dropdown
                        selectActDatabaseControl.SelectedItem = selectActDatabaseControl.GetItems()[0];
                        return true;
                    }
                }
                else if (this.currentDB != null)
                {
                    // currentDB was found and selected.
                    return (true);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Reattached even when the empty catch swallowed an exception, so the dropdown
                // keeps responding to later changes.
                this.selectActDatabaseControl.SelectedIndexChanged += selectActDatabaseControl_SelectedIndexChanged;
            }
            return (false);
        }

        /// <summary>
        /// Makes two passes over the list, comparing case-insensitively via ToLower. The first pass
        /// needs both PadFile and UserName to match; the second needs PadFile only. For example,
        /// with items (a.pad, bob) and (a.pad, ann), dbi (A.PAD, ANN) selects the second item in
        /// pass one, while dbi (a.pad, carl) selects the first item in pass two. When nothing
        /// matches, it returns false and leaves the selection as it was.
        /// </summary>
        private bool SelectAddressbook(ABDatabaseItem dbi)
        {
            foreach (ABDatabaseItem item in this.selectActDatabaseControl.GetItems())
            {
                if (item.PadFile.ToLower() == dbi.PadFile.ToLower() && item.UserName.ToLower() == dbi.UserName.ToLower())
                {
                    selectActDatabaseControl.SelectedItem = item;
                    return (true);
                }
            }
            foreach (ABDatabaseItem item in this.selectActDatabaseControl.GetItems())
            {
                if (item.PadFile.ToLower() == dbi.PadFile.ToLower())
                {
                    selectActDatabaseControl.SelectedItem = item;
                    return (true);
                }
            }
            return (false);
        }
        /// <summary>
        /// Swallows any error from the write, so a value a field rejects simply leaves that field
        /// unset.
        /// </summary>
        private void SetFieldValue(ContactFieldDescriptor field, string text)
        {
            try
            {
                field.SetValue(m_contact, text);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Overrides

            /// <summary>
            /// Releases only the designer components. The framework is released separately through
            /// Cleanup.
            /// </summary>
            protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
