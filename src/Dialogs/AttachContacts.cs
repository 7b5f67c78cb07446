/*
 * Implements a modal Windows Forms picker in which the user moves ACT contacts from a source grid
 * (listFromGrid) into a chosen grid (membersSelectedGrid), and on OK copies the chosen ones into
 * the array returned by Contacts. The source grid shows all contacts, one group's contacts or one
 * company's contacts, switched by the radio buttons and combo boxes; those switches are queued
 * with BeginInvoke. The chosen set is stored as tags on allContacts: every add or remove edits
 * allContacts.TaggedItems and then rebuilds selectedContacts with GetTaggedContacts. Because of
 * this, switching the source list does not lose what was already chosen. On Load, the sender names
 * given to the constructor are looked up with FindContact and any matches are added automatically.
 * bInitializing stops combo and all-contacts handlers from reloading the list while Load is still
 * filling the controls.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using C1.Win.C1FlexGrid;

using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Entities;
using Act.Framework.Groups;
using Act.Framework.Companies;
using Act.Outlook.Service.Interfaces;
using Act.Outlook.Service.Desktop.OutlookMailbox;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;
using Act.Shared.Images;
using Act.Shared.Windows.Forms;
using Act.UI.Contacts;

namespace DalviDor.Dialogs
{
	/// <summary>
	/// Summary description for AttachContacts.
	/// </summary>
	public partial class AttachContacts : System.Windows.Forms.Form
	{
		#region Contact Fullname column resizing
		/// <summary>
		/// Width set on column 0 of listFromGrid each time the source switches to a group or
		/// company list, before SetGridColumns runs.
		/// </summary>
		private const int CONTACT_FULLNAME_COL_SIZE = 110;
		private const int CONTACT_TYPE_COL_SIZE = 20;

		/// <summary>
		/// Fetched from the global service provider on every read; nothing is cached.
		/// </summary>
		protected IConfigurationService ConfigurationService
		{
			get
			{
				return (IConfigurationService)Services.GetServiceProvider().GetService(typeof(IConfigurationService));
			}
		}
		#endregion

		#region CONSTANTS

        /// <summary>
        /// Field used to match sender names in CheckNamesForMatches, and used by incremental search
        /// when the source list has no sort criteria.
        /// </summary>
        private const string DEFAULT_FIND_COLUMN = "TBL_CONTACT.FULLNAME";
		#endregion

		#region LOCAL VARIABLES

		/// <summary>
		/// Set once in the constructor, which requires a logged-on framework; every contact, group
		/// and company query goes through it.
		/// </summary>
		private ActFramework				framework = null;

		/// <summary>
		/// List of Contacts that the EmailMessage will be attached to
		/// </summary>
		private Contact[]					attachToContacts = null;

        /// <summary>
        /// Names passed in by the caller; Load matches them against the source list only when the
        /// array is non-empty and its first entry is non-null.
        /// </summary>
        private string[]                    sSenderNames = null;
		/// <summary>
		/// Tagged view built in Load before any tags exist; it is bound to the right grid at start
		/// and again after Remove All.
		/// </summary>
		private ContactList					emptyContactList = null;
		/// <summary>
		/// Besides being the all-contacts source, this list owns the tag set that defines the
		/// chosen contacts, whichever list the left grid is currently showing.
		/// </summary>
		private ContactList					allContacts = null;
		/// <summary>
		/// Null until the first add and again after Remove All; while null, SelChange keeps Add
		/// enabled and OwnerDrawCell skips the gray styling.
		/// </summary>
		private ContactList					selectedContacts = null;
        /// <summary>
        /// Entity IDs of the left grid's selected rows, captured in BeforeSort so AfterSort can
        /// reselect them at their new positions.
        /// </summary>
        private Guid[]                      currentSelection = null;

		/// <summary>
		/// Filled in Load; its groups become the items of groupComboBox.
		/// </summary>
		private GroupList					groupList = null;
		private CompanyList					companyList = null;

	    /// <summary>
	    /// Filled lazily by DisplayNameFieldDescriptor on first read.
	    /// </summary>
	    protected PropertyDescriptor			displayNameFieldDescriptor = null;

		/// <summary>
		/// Sort Order for the contacts
		/// </summary>
		private SortCriteria[]				sortCriteria = null;


		#endregion

		#region WINDOWS DESIGNER VARIABLES

		private System.ComponentModel.IContainer components;
		private Button btnCancel;
		private Button btnOK;
		private System.Windows.Forms.TableLayoutPanel buttontableLayoutPanel;
		private GroupBox groupBox1;
		private ComboBox companyComboBox;
		private RadioButton selectedCompanyRadioButton;
		private ComboBox groupComboBox;
		private RadioButton selectedGroupRadioButton;
		private RadioButton allContactsRadioButton;
		private Label label1;
		private TextBox lookupEditControl;
		private Button addAllButton;
		private Button addButton;
		private Button removeButton;
		private Button removeAllButton;
		private Label label2;
		protected ActFlexGrid listFromGrid;
		protected ActFlexGrid membersSelectedGrid;
		protected Label chooseFromLabel;
        /// <summary>
        /// True until Load finishes, so that setting SelectedIndex on the combo boxes during Load
        /// does not trigger a reload of the source grid.
        /// </summary>
        private bool bInitializing = true;

		#endregion

		#region CONSTRUCTORS

        /// <summary>
        /// Initialise dialog
        /// </summary>
        /// <param name="framework">Framework to use</param>
        /// <param name="sNames">Name of sender to attached to contact</param>
		public AttachContacts(ActFramework framework, string[] sNames)
		{
			// A null framework is rejected before any field is set.
			if (framework == null) 
			{
				throw new ArgumentNullException();
			}

			// Every list this dialog shows comes from framework queries, so a session that is not
			// logged on is refused here.
			if (framework.IsLoggedOn == false)
			{
				throw new NotLoggedOnException();
			}
			this.framework = framework;
            sSenderNames = sNames;

			InitializeComponent();

			// Wire up default sort for contact list
			sortCriteria = new SortCriteria[] 
			{
				new SortCriteria(((MutableEntityManager)framework.Contacts).GetMutableEntityFieldDescriptor("TBL_CONTACT.LASTNAME",true), ListSortDirection.Ascending),
				new SortCriteria(((MutableEntityManager)framework.Contacts).GetMutableEntityFieldDescriptor("TBL_CONTACT.FIRSTNAME",true), ListSortDirection.Ascending),
				new SortCriteria(((MutableEntityManager)framework.Contacts).GetMutableEntityFieldDescriptor("TBL_CONTACT.COMPANYNAME",true), ListSortDirection.Ascending),
				new SortCriteria(((MutableEntityManager)framework.Contacts).GetMutableEntityFieldDescriptor("TBL_CONTACT.ISUSER",true), ListSortDirection.Ascending)
			};
		}


		#endregion

		#region PROPERTIES

		/// <summary>
		/// The field descriptor that will be used for the contact display name.
		/// </summary>
		public PropertyDescriptor DisplayNameFieldDescriptor
		{
			get
			{
				// Fetched from the framework only on first use and then reused.
				if(displayNameFieldDescriptor == null)
				{
					displayNameFieldDescriptor = framework.Contacts.GetContactFullNameCompositeFieldDescriptor();
				}
				return displayNameFieldDescriptor;
			}
		}

		/// <summary>
		/// List of contacts that will be attached to the EmailMessage
		/// </summary>
		public Contact[] Contacts
		{
			get
			{
				// Stays null unless OK was clicked; Cancel closes the dialog without filling it.
				return attachToContacts;
			}
		}

		#endregion

		#region METHODS

        private string AdjustForSemiColonForDisplay(string semiColonString)
        {
            // Moves the text after the first ';' to the front. For example, "Smith;Acme" gives
            // sDisplayName "Acme", Remove(5, 5) leaves "Smith", and the result is "Acme Smith". A
            // string without ';' is returned unchanged.
            int iSpacePos = semiColonString.IndexOf(";");
            if (iSpacePos != -1)
            {
                // Move 1 letter after semi column(;) and move to front
                string sDisplayName = semiColonString.Substring(iSpacePos + 1);
                // Removes the ';' and everything after it, because that part has just been copied
                // into sDisplayName.
                semiColonString = semiColonString.Remove(iSpacePos, sDisplayName.Length + 1);
                semiColonString = sDisplayName.Trim() + " " + semiColonString;
            }

            return semiColonString;
        }

        private string AdjustForSemiColonForSearch(string searchString)
        {
            string sDisplayName = searchString;
            // Reverses the display order around the first space and joins the parts with '%'. For
            // example, "Acme Smith" becomes "Smith%Acme". A string without a space, such as
            // "Acme", becomes "%Acme", and an empty string becomes "%".
            int iSpacePos = searchString.IndexOf(" ");
            if (iSpacePos != -1)
            {
                sDisplayName = searchString.Substring(0, iSpacePos);
                searchString = searchString.Remove(0, iSpacePos + 1);
            }
            else
                searchString = String.Empty;

            // The result always contains '%', so it is never empty; the caller relies on this when
            // it reads strName[0].
            searchString = searchString + "%" + sDisplayName.Trim();
            return searchString;
        }
		
        /// <summary>
        /// This function was added because parsing [x] will result in blank records for firstname
        /// </summary>
        /// <param name="list"></param>
        /// <param name="property"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public int FindContact(IBindingList list, PropertyDescriptor property, object key)
        {
            // Splits a key of the form "name [rest" and searches with up to three name parts. The
            // split depends on the property: for the company column the text before the bracket is
            // passed as the first part, and for any other property it is parsed into first and
            // last name. The key must be non-null because ToString is called on it.
            int iFoundIndex = -1;
            string sTempKey = key.ToString();
            // Company branch: the text before '[' (dropping the character just before the bracket)
            // becomes sLastname, and the text after '[' is run through the name parser for first
            // and company name.
            if (property.Name == "TBL_CONTACT.COMPANYNAME")
            {
                string sFirstName = String.Empty;
                string sCompanyName = String.Empty;
                string sLastname = sTempKey;
                int iIndexPos = sTempKey.IndexOf("[");
                if (iIndexPos != -1)
                {
                    // With the bracket at position 0 there is no preceding name, so the last-name
                    // part is empty. Otherwise, the character before the bracket is dropped; for
                    // "Smith [x]" this gives "Smith".
                    if (iIndexPos > 0)
                        sLastname = sTempKey.Substring(0, iIndexPos-1);
                    else
                        sLastname = String.Empty;
                    // Everything after '[' is passed to the parser, including any trailing ']'.
                    string sEmailAddress = sTempKey.Substring(iIndexPos+1);
                    this.framework.Contacts.ContactNameParser.Parse(sEmailAddress);                                        
                    sFirstName = this.framework.Contacts.ContactNameParser[Act.Framework.Contacts.ContactNameParser.NamePartType.FirstName];
                    sCompanyName = this.framework.Contacts.ContactNameParser[Act.Framework.Contacts.ContactNameParser.NamePartType.CompanyName];
                }                

                // The parser may return null parts here; the private FindContact treats a null
                // second or third part as "match anything".
                iFoundIndex = FindContact(list, property, sLastname, sFirstName, sCompanyName);
            }
            else
            {
                string sCompanyName = sTempKey;
                string sEmailAddress = String.Empty;
                int iIndexPos = sTempKey.IndexOf("[");
                if (iIndexPos != -1)
                {
                    if (iIndexPos > 0)
                        sCompanyName = sTempKey.Substring(0, iIndexPos-1);
                    else
                        sCompanyName = String.Empty;

                    int length = sTempKey.Length - iIndexPos - 2;
                    if (length > 0)
                        sEmailAddress = sTempKey.Substring(iIndexPos + 1, length);

                }

                // Splits the name before the bracket (or the whole key, if there is no bracket)
                // into first and last name parts.
                this.framework.Contacts.ContactNameParser.Parse(sCompanyName);                                        
                string sFirstName = this.framework.Contacts.ContactNameParser[Act.Framework.Contacts.ContactNameParser.NamePartType.FirstName];
                string sLastname = this.framework.Contacts.ContactNameParser[Act.Framework.Contacts.ContactNameParser.NamePartType.LastName];

                // When there is no email and the parser found no first name, nothing is searched
                // and -1 is returned.
                if ((sEmailAddress == String.Empty) && (sFirstName == null))
                    return -1;

                if (sFirstName == null)
                    sFirstName = string.Empty;
                if (sLastname == null)
                    sLastname = string.Empty;

                // Searches the display-name descriptor with first name, last name and email as
                // parts one to three, in that order; null parts were turned into empty strings
                // just above.
                iFoundIndex = FindContact(list, DisplayNameFieldDescriptor, sFirstName, sLastname, sEmailAddress);
            }

            return iFoundIndex;
        }


		private int FindContact(IBindingList list, PropertyDescriptor property, string namePart1, string namePart2, string namePart3)
		{
			int index;
			index = list.Find(property, namePart1);
            if (index == -1)
            {
                // Retry for the company column only: the search-adjusted form is tried, then the
                // walk moves past hits whose company has no ';'. The walk stops at the first
                // company that contains ';', or sets -1 when the first letter no longer matches
                // and the search form does not start with '%'.
                if (property.Name == "TBL_CONTACT.COMPANYNAME")
                {
                    index = list.Find(property, AdjustForSemiColonForSearch(namePart1));
                    if (index >= 0)
                    {
                        while ((index < list.Count) && (index >= 0))
                        {
                            Contact contact = list[index] as Contact;
                            string strCompany = contact.Company.ToLower();
                            string strName = AdjustForSemiColonForSearch(namePart1).ToLower();
                            if (strCompany.Length > 0)
                            {
                                if ((strCompany[0] == strName[0]) || (strName[0] == '%'))
                                {
                                    if (contact.Company.IndexOf(";") < 0)
                                    {
                                        index++;
                                        continue;
                                    }
                                    else
                                        break;
                                }
                            }
                            // Setting -1 ends the while loop and also skips the comparison stage
                            // below.
                            index = -1;
                        }
                    }
                }
            }



            // The comparison loop assumes the list is sorted so that matches on the first part are
            // adjacent; the first row whose first part differs ends the search.
            if (index >= 0)
			{
				namePart1 = namePart1.ToLower();
				for (int i = index; (i < list.Count); i++)
				{
					Contact contact = (Contact) list[i];

					string part1;
					string part2;
					string part3;
					GetContactNameParts(contact, property, out part1, out part2, out part3);

					// The last the we searched for has been exausted. So we are done
					if (!part1.StartsWith(namePart1))
						break;
                    // A null second part accepts any row whose first part matches, and a null
                    // third part accepts any row matching the first two parts. All comparisons are
                    // lowercase prefix matches.
                    if (namePart2 != null)
                    {
                        namePart2 = namePart2.ToLower();
                        if (part2.StartsWith(namePart2))
                        {
                            if (namePart3 != null)
                            {
                                namePart3 = namePart3.ToLower();
                                if (part3.StartsWith(namePart3))
                                {
                                    return i;
                                }
                            }
                            else
                            {
                                return i;
                            }
                        }
                    }
                    else
                    {
                        return i;
                    }
                }
				// Reached when the rows sharing the first part were used up without a full match,
				// or when the start index was past the end of the list.
				index = -1;
			}
			return index;
		}

		private void GetContactNameParts(Contact contact, PropertyDescriptor property, out string contactNamePart1, out string contactNamePart2, out string contactNamePart3)
		{
			// Returns lowercase name parts, using empty strings where the contact field is null.
			// The company column puts company first, then last and first name; any other property
			// gives last, first, company. The company value is passed through
			// AdjustForSemiColonForDisplay, so "Smith;Acme" compares as "acme smith".
			contactNamePart1 = string.Empty;
			contactNamePart2 = string.Empty;
			contactNamePart3 = string.Empty;
			
			if (property.Name == "TBL_CONTACT.COMPANYNAME")
			{
				if (contact.Company != null)
					contactNamePart1 = AdjustForSemiColonForDisplay(contact.Company.ToLower());
				if (contact.LastName != null)
					contactNamePart2 = contact.LastName.ToLower();
				if (contact.FirstName != null)
					contactNamePart3 = contact.FirstName.ToLower();
			}
			else
			{
				if (contact.LastName != null)
					contactNamePart1 = contact.LastName.ToLower();
				if (contact.FirstName != null)
					contactNamePart2 = contact.FirstName.ToLower();
				if (contact.Company != null)
					contactNamePart3 = AdjustForSemiColonForDisplay(contact.Company.ToLower());
			}
		}

        /// <summary>
        /// Check if sender names exist in contacts
        /// </summary>
        /// <param name="sNames"></param>
        private void CheckNamesForMatches(string[] sNames)
        {
            // An empty array does nothing. Each name that matches a contact in the current source
            // list is added to the chosen grid.
            if (sNames.Length > 0)
            {
                // Matching runs only when the left grid is bound to a ContactList.
                ContactList contacts = listFromGrid.DataSource as ContactList;
                if (contacts != null)
                {
                    MutableEntityFieldDescriptor descriptor = null;
                    SortCriteria[] criteria = new SortCriteria[1];
                    criteria[0] = new SortCriteria(((MutableEntityManager)framework.Contacts).GetMutableEntityFieldDescriptor(DEFAULT_FIND_COLUMN, true), ListSortDirection.Ascending);
                    framework.Contacts.GetContacts(criteria);

                    descriptor = ((MutableEntityManager)framework.Contacts).GetMutableEntityFieldDescriptor(DEFAULT_FIND_COLUMN, true);
                    if (descriptor != null)
                    {
                        CurrencyManager manager = this.BindingContext[contacts] as CurrencyManager;
                        foreach (String sName in sNames)
                        {
                            // Uses the public FindContact, which, because the descriptor is not
                            // the company column, parses each name as "name [email]".
                            int idx = FindContact(contacts, descriptor, sName);

                            // Moves the binding position to the match and selects grid row idx +
                            // 1, since row 0 of the grid is the header. The selection is then
                            // added through addContact. When the list holds a single contact, the
                            // row is not selected and nothing is added.
                            if ((idx > -1) && (manager != null))
                            {
                                manager.Position = idx;
                                if (manager.Count > 1)
                                {
                                    listFromGrid.SelectRow(idx + 1);
                                    addContact();
                                }
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Exceptions are swallowed, so a failure leaves the buttons in whatever state had been set
		/// up to that point.
		/// </summary>
		private void SetButtonStates()
		{
			try
			{
				bool buttonState=false;

				// OK, Remove and Remove All need at least one chosen contact; this is also what
				// keeps btnOK_Click from running with a null selectedContacts.
				buttonState = ((selectedContacts != null) && (selectedContacts.Count > 0));

				btnOK.Enabled = buttonState;
				removeButton.Enabled = buttonState;
				removeAllButton.Enabled = buttonState;

                buttonState = false;
                ContactList list = listFromGrid.DataSource as ContactList;
                if (list != null)
                {
                    // Add and Add All need a non-empty source list.
                    buttonState = (list.Count > 0);
                }
                addButton.Enabled = buttonState;
                addAllButton.Enabled = buttonState;
			}
			catch
			{
			}
		}

		#endregion

		#region EVENT HANDLERS

		private void AttachContacts_Load(object sender, System.EventArgs e)
		{
			// The order matters: the source list is bound first, then emptyContactList is derived
			// from it, then the combo boxes are filled while bInitializing is still true, and only
			// then is the flag cleared and the list reloaded.
			allContacts = framework.Contacts.GetContacts(sortCriteria);
            this.InitContactFieldDescriptors(allContacts.FieldDescriptors);
			listFromGrid.DataSource = allContacts;
			SetGridColumns(listFromGrid);
			

			if (allContacts != null)
			{
				// No contacts are tagged yet, so this tagged view starts out empty and serves as
				// the placeholder for the right grid.
				emptyContactList = framework.Contacts.GetTaggedContacts(null, allContacts);
				this.InitContactFieldDescriptors(emptyContactList.FieldDescriptors);
				membersSelectedGrid.DataSource = emptyContactList;
				SetGridColumns(membersSelectedGrid);
			}

			groupList = framework.Groups.GetGroups(null);
			// With no groups, the group option is disabled so SelectGroup never runs on an empty
			// combo box; the same applies to companies below.
			if (groupList.Count > 0)
			{
				foreach (Group group in groupList)
				{
					groupComboBox.Items.Add(group);
				}
				// Setting SelectedIndex fires groupComboBox_SelectedIndexChanged, which does
				// nothing here because bInitializing is still true.
				groupComboBox.SelectedIndex = 0;
			}
			else
			{
				this.selectedGroupRadioButton.Enabled = false;
				this.groupComboBox.Enabled = false;
			}

			companyList = framework.Companies.GetCompanies(null);
			if (companyList.Count > 0)
			{
				foreach (Company company in companyList)
				{
					companyComboBox.Items.Add(company);
				}
				companyComboBox.SelectedIndex = 0;
			}
			else
			{
				this.selectedCompanyRadioButton.Enabled = false;
				this.companyComboBox.Enabled = false;
			}
			this.allContactsRadioButton.Select();
			bInitializing = false;
			// LoadContacts queries the contacts again and replaces allContacts, so any tags are
			// added to this newer list.
			LoadContacts();
			// Sender names are matched only after the source list has been loaded and bound.
			if ((sSenderNames != null) && (sSenderNames.Length > 0) && (sSenderNames[0] != null))
			{
                CheckNamesForMatches(sSenderNames);
			}

		}

		private void LoadContacts()
		{

			// Rebinds the left grid to a freshly queried list, clears bInitializing and refreshes
			// the button states.
			allContacts = framework.Contacts.GetContacts(sortCriteria);
            this.InitContactFieldDescriptors(allContacts.FieldDescriptors);
			listFromGrid.DataSource = allContacts;
			SetGridColumns(listFromGrid);

			bInitializing = false;
			SetButtonStates();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Copies the chosen contacts in the order of selectedContacts, which GetTaggedContacts
			// built using sortCriteria. SetButtonStates keeps OK disabled unless selectedContacts
			// has items.
			attachToContacts = new Contact[selectedContacts.Count];
			int i = 0;
			foreach (Contact contact in selectedContacts)
			{
				attachToContacts[i++] = contact;
			}

			// Set it to OK so EmailMessage can extract contacts
			this.DialogResult = DialogResult.OK;
			// DialogResult is set before Close so the caller sees OK and can read Contacts.
			this.Close();


		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			// Because AcceptButton is addButton, pressing Enter also goes through this handler
			// rather than OK.
			this.addContact();
		}

		private void addContact()
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

                // Seletced rows
                RowCollection rows = this.listFromGrid.Rows.Selected;
                // Tags the selected rows of whatever list the left grid shows, but on allContacts.
                // The chosen set is then rebuilt from those tags, so additions made from different
                // group or company views accumulate.
                if (rows.Count > 0)
                {
                    // Get list of things selected
                    ContactList contacts = listFromGrid.DataSource as ContactList;
                    if (contacts != null)
                    {
                        // Tag each one
                        foreach (Row row in rows)
                        {
                            // Rows with DataIndex -1 have no data item and are skipped.
                            if (row.DataIndex > -1)
                            {
                                allContacts.TaggedItems.Add(contacts[row.DataIndex]);
                            }
                        }
                        selectedContacts = framework.Contacts.GetTaggedContacts(sortCriteria, allContacts);
                        this.InitContactFieldDescriptors(selectedContacts.FieldDescriptors);
                        membersSelectedGrid.DataSource = selectedContacts;
                        SetGridColumns(membersSelectedGrid);
                    }
                }
				Cursor.Current = Cursors.Default;
			}
			catch (Exception ex)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(ex.ToString());
			}
			finally
			{
                // Refreshes the Add button against the new chosen set, whether or not the add
                // succeeded.
                listFromGrid_SelChange(this, new EventArgs());
				Cursor.Current = Cursors.Default;
			}
		}

		private void addAllButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				ContactList list = listFromGrid.DataSource as ContactList;
				if (list != null)
				{
					// Tags every contact in the current source list in one call.
					this.allContacts.TaggedItems.Add(list);
					selectedContacts = framework.Contacts.GetTaggedContacts(sortCriteria,allContacts);
					this.InitContactFieldDescriptors(selectedContacts.FieldDescriptors);
					membersSelectedGrid.DataSource = this.selectedContacts;
					SetGridColumns(membersSelectedGrid);
				}
				Cursor.Current = Cursors.Default;
			}
			catch (Exception ex)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(ex.ToString());
			}
			finally
			{
                listFromGrid_SelChange(sender, e);
                this.Cursor = Cursors.Default;
			}

			
		}

		private void removeButton_Click(object sender, System.EventArgs e)
		{

			try
			{
				string text = membersSelectedGrid.MouseRow.ToString();
				// This handler is also wired to a double-click on the right grid. Row 0 is the
				// header there, so a double-click on it removes nothing.
				if (membersSelectedGrid.MouseRow != 0) 
				{
					Cursor.Current = Cursors.WaitCursor;

					// Seletced rows
					RowCollection rows = this.membersSelectedGrid.Rows.Selected;			
					if (rows.Count > 0)
					{
						// Get list of things selected
						ContactList contacts = this.membersSelectedGrid.DataSource as ContactList;
						if (contacts != null)
						{
							// Tag each one
							foreach (Row row in rows)
							{
								if (row.DataIndex >= 0)
								{
									// Removes the tags from allContacts. If every chosen contact
									// is removed, selectedContacts becomes an empty list rather
									// than null, and SetButtonStates disables OK for that case.
									allContacts.TaggedItems.Remove(contacts[row.DataIndex]);
								}
							}
							selectedContacts = framework.Contacts.GetTaggedContacts(sortCriteria,allContacts);
							this.InitContactFieldDescriptors(selectedContacts.FieldDescriptors);
							membersSelectedGrid.DataSource = this.selectedContacts;
							SetGridColumns(this.membersSelectedGrid);
						}
					}
					Cursor.Current = Cursors.Default;
				}
			}
			catch (Exception ex)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(ex.ToString());
			}
			finally
			{
				this.listFromGrid_SelChange(this, new EventArgs());
				this.Cursor = Cursors.Default;
			}

			
		}

		private void removeAllButton_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// Clearing the tags and setting selectedContacts to null returns the dialog to its
				// starting state, and the empty placeholder list is bound to the right grid.
				allContacts.TaggedItems.Clear();
				selectedContacts = null;
				membersSelectedGrid.DataSource = emptyContactList;
				this.SetGridColumns(membersSelectedGrid);
			}
			finally
			{
                // Since selectedContacts is now null, SelChange simply enables Add.
                listFromGrid_SelChange(sender, e);
				Cursor.Current = Cursors.Default;
			}
		}

		private void InitContactFieldDescriptors(DataList.DataDescriptorCollection contactFieldDescriptors)
		{
			// Each newly fetched list gets these three extra columns (a contact type image, a
			// display name and the company name) before it is bound to a grid; every path that
			// binds a new list calls this first.
			contactFieldDescriptors.Add(this.CreateContactTypeImageContactFieldDescriptor());
			contactFieldDescriptors.Add(new ContactDisplayNameFieldDescriptor());
			contactFieldDescriptors.Add(((MutableEntityManager)framework.Contacts).GetMutableEntityFieldDescriptor("TBL_CONTACT.COMPANYNAME", true));
		}

		#region MARK : Create FieldDescriptors related to Contact
		internal ContactTypeImageContactFieldDescriptor CreateContactTypeImageContactFieldDescriptor()
		{
			// The type-image descriptor is given a single small user icon as its image set.
			ContactTypeImageContactFieldDescriptor descriptor = framework.Contacts.GetContactTypeImageContactFieldDescriptor();
			Image image = ImageManager.GetImageFromIco("user.ico",ImageSize.SmallImageSize);
			descriptor.Images = new Image[] {image};
			return descriptor;
		}
		#endregion


		private void listFromGrid_AfterSort(object sender, C1.Win.C1FlexGrid.SortColEventArgs e)
		{
			// Restores the selection captured in BeforeSort: each saved ID is found again with
			// IndexOfKey, moved down by one for the header row, and selected. The grid then
			// scrolls to the first one found. IDs that are no longer in the list are skipped.
			if ((currentSelection != null)&&(currentSelection.Length > 0))
			{
				Guid selectedID = Guid.Empty;
				int selectedIndex = -1;
				int topIndex = -1;
				// The cast assumes the grid is bound to a DataList.
				DataList list = (DataList)listFromGrid.DataSource;

				listFromGrid.SuspendLayout();

				for (int i = 0; i < currentSelection.Length; i++)
				{
					selectedID = currentSelection[i];
					
					// Grab the index of the entity ID in the Data List
					selectedIndex = list.IndexOfKey(selectedID);
					
					// If the index is the list, then select in the list
					if (selectedIndex > -1)
					{
						// Add one for the title row in the grid
						selectedIndex++;

						// Select if in the list
						listFromGrid.Rows[selectedIndex].Selected = true;
						if (topIndex == -1)
							topIndex = selectedIndex;
					}
				}

				listFromGrid.ResumeLayout();

				// Scroll to the first thing that is selected
				if (topIndex > -1)
				{
					listFromGrid.TopRow = topIndex;
				}
			}
		}

		private void listFromGrid_BeforeSort(object sender, C1.Win.C1FlexGrid.SortColEventArgs e)
		{
			// Cleared first so a sort with nothing selected leaves no stale IDs for AfterSort.
			currentSelection = null;

			if (listFromGrid.Rows.Selected.Count > 0)
			{
				ArrayList entityIDs = new ArrayList();
				foreach (Row row in (RowCollection)listFromGrid.Rows.Selected)
				{
					if (row.DataIndex > -1)
					{
						Contact contact = (Contact)((IList)listFromGrid.DataSource)[row.DataIndex];
						entityIDs.Add(contact.ID);
					}
				}
				currentSelection = (Guid[])entityIDs.ToArray(typeof(System.Guid));
			}
		}

		private void listFromGrid_SelChange(object sender, EventArgs e)
		{
            // Don't do anything if messages or group/list are null
			if ((allContacts == null)||(selectedContacts == null))
			{
				addButton.Enabled = true;
				return;
			}

           try
			{	
				// Add is enabled only if at least one selected row holds a contact not already
				// among the chosen ones. An exception in the loop leaves the button as it was set
				// up to that point.
				addButton.Enabled = false;
				
				// if nothing is selected then turn off the buttons
				if (this.listFromGrid.Rows.Selected.Count > 0)
				{
					foreach (Row row in this.listFromGrid.Rows.Selected)
					{
						if (selectedContacts.IndexOfKey(((Contact)((IList)listFromGrid.DataSource)[row.DataIndex]).ID) == -1)
						{
							addButton.Enabled = true;
							break;
						}
					}
				}
			}
			catch 
			{
			}
		}

		private void listFromGrid_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Ctrl+A, with neither Shift nor Alt pressed, selects every data row from row 1
				// across all columns, but only when there are rows beyond the fixed header rows.
				if ((e.Control == true) && 
					(e.Shift == false) && 
					(e.Alt == false))
				{
					if ((e.KeyCode == Keys.A) && 
						(this.listFromGrid.Rows.Count > 0) && 
						(this.listFromGrid.Rows.Count > this.listFromGrid.Rows.Fixed))
					{
						this.listFromGrid.Select(1,0,this.listFromGrid.Rows.Count - 1, this.listFromGrid.Cols.Count - 1);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void listFromGrid_DoubleClick(object sender, EventArgs e)
		{
			// A double-click on the header row (0) is ignored; any data row adds the current
			// selection.
			if (listFromGrid.MouseRow > 0)
			{
				this.addButton_Click(sender,e);
			}
		}



		protected virtual void grid_OwnerDrawCell(object sender, OwnerDrawCellEventArgs e)
		{
			// Owner drawing of the left grid: the header row keeps its default drawing, contacts
			// already chosen are drawn in gray, and other rows use highlight or normal text color
			// depending on whether they are selected.
			if (e.Row == 0)
			{
				return;
			}

			// Don't do anything if contact or group/list are null
			if (this.allContacts == null || this.selectedContacts == null)
			{
				return;
			}

			try
			{
				// Grid row e.Row maps to data index e.Row - 1 because of the single header row.
				if (this.selectedContacts.IndexOfKey(((Contact)((IList)this.listFromGrid.DataSource)[e.Row - 1]).ID) > -1)
				{
					e.Style.ForeColor = Color.Gray;
				}
				else
				{

					bool isSelected = false;
					foreach (Row row in this.listFromGrid.Rows.Selected)
					{
						if (row.Index == e.Row)
						{
							isSelected = true;
							break;
						}
					}

					e.Style.ForeColor = isSelected == true ? System.Drawing.SystemColors.HighlightText : SystemColors.ControlText;
				}

				e.DrawCell();
				e.Handled = true;
			}
			catch
			{
				// If anything fails, the grid falls back to its own drawing of the cell.
				e.Handled = false;
			}
		}

		private void memberGrid_GridChanged(object sender, GridChangedEventArgs gce)
		{
			// A change in the chosen grid's rows changes which source rows are gray, so the left
			// grid is repainted.
			if (gce.GridChangedType == GridChangedTypeEnum.RowsChanged)
			{
				this.listFromGrid.Invalidate();
			}
			SetButtonStates();
		}

		#region Methods that select data
		private void SelectAllContacts()
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// Reuses allContacts when it exists, so switching back to All Contacts keeps the
				// tag set that defines the chosen contacts.
				if (allContacts == null)
				{
					ContactList newList = framework.Contacts.GetContacts(sortCriteria);
					this.InitContactFieldDescriptors(newList.FieldDescriptors);
					newList.TaggedItems.Add(allContacts.TaggedItems);
					this.allContacts = newList;
				}
				this.listFromGrid.DataSource = this.allContacts;
				SetGridColumns(listFromGrid);
			}	
			catch (Exception ex)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(ex.ToString());
			}
			finally
			{
				SetButtonStates();
				this.Cursor = Cursors.Default;
			}
		}

		#endregion

		#region Incremental Search baby!
		private void lookupEditControl_TextChanged(object sender, EventArgs e)
		{
			// Incremental search: an empty box does nothing. Otherwise, the box text is found in
			// the column the list is sorted by, or the full-name column if the list is unsorted,
			// and the matching row is selected.
			if (lookupEditControl.Text.Length > 0)
			{
				ContactList list = listFromGrid.DataSource as ContactList;
				if (list != null)
				{
					MutableEntityFieldDescriptor descriptor = null;
					if ((list.SortCriteria == null) || list.SortCriteria.Length  < 1)
					{
						descriptor = ((MutableEntityManager)framework.Contacts).GetMutableEntityFieldDescriptor(DEFAULT_FIND_COLUMN,true);
					}
					else
					{
						descriptor = (MutableEntityFieldDescriptor)list.SortProperty;
						// When the list is sorted by full name, the search switches to the
						// last-name column instead.
						if ((descriptor != null) && (descriptor.Name == DEFAULT_FIND_COLUMN))
						{
							descriptor = this.framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.LASTNAME", true);
						}
					}

					if (descriptor != null)
					{
						int idx = list.Find(descriptor, lookupEditControl.Text);
						if (idx > -1)
						{
							CurrencyManager manager = this.BindingContext[list] as CurrencyManager;
							if (manager != null)
							{
								// Moves the binding position to the match and selects grid row idx
								// + 1, skipping the header. When the list holds a single contact,
								// the row is not selected.
								manager.Position = idx;
								if (manager.Count > 1)
								{
									listFromGrid.SelectRow(idx + 1);
								}
							}

							// When the matched field has a value, the caret is placed after the
							// typed text and focus goes back to the box, so the user can keep
							// typing.
							object obj = descriptor.GetValue(list[idx]);
							if (obj != null)
							{
								string text = lookupEditControl.Text;
								lookupEditControl.SelectionStart = text.Length;
								lookupEditControl.SelectionLength = text.Length;
								lookupEditControl.Focus();
							}
						}
					}
				}
			}
		}
		#endregion

		#region Methods that search for contact based on group selection
		private void groupComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
            if (bInitializing == false)
            {
                // BeginInvoke runs SelectGroup after the current event finishes, instead of
                // reloading the grid inside the selection change.
                AsyncHandler handler = new AsyncHandler(this.SelectGroup);
                this.BeginInvoke(handler);
            }
		}

		private void SelectGroup()
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				// Binds the left grid to the chosen group's contacts. Tags stay on allContacts, so
				// contacts chosen earlier remain chosen. Any failure is swallowed, and the buttons
				// are refreshed in the finally block.
				ContactList contacts = ((Group)this.groupComboBox.SelectedItem).GetContacts(sortCriteria);
				this.InitContactFieldDescriptors(contacts.FieldDescriptors);
				this.listFromGrid.DataSource = contacts;
                // Column 0 is resized before SetGridColumns is called on the new binding.
                listFromGrid.Cols[0].Width = CONTACT_FULLNAME_COL_SIZE;
				SetGridColumns(listFromGrid);

				this.Cursor = Cursors.Default;
			} 
			catch (Exception)
			{
				this.Cursor = Cursors.Default;
			}
			finally
			{
				SetButtonStates();
				this.Cursor = Cursors.Default;
			}
		}
		#endregion
	    
		#region Methods that search for contact based on company selection
		private void companyComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
            if (bInitializing == false)
            {
                AsyncHandler handler = new AsyncHandler(this.SelectCompany);
                this.BeginInvoke(handler);
            }
		}

		private void SelectCompany()
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				// Same flow as SelectGroup, but for the company chosen in companyComboBox.
				ContactList contacts = ((Company)this.companyComboBox.SelectedItem).GetContacts(sortCriteria);
				this.InitContactFieldDescriptors(contacts.FieldDescriptors);
				this.listFromGrid.DataSource = contacts;
                listFromGrid.Cols[0].Width = CONTACT_FULLNAME_COL_SIZE;
				SetGridColumns(listFromGrid);
			}
			catch (Exception)
			{
				this.Cursor = Cursors.Default;
			}
			finally
			{
				SetButtonStates();
				this.Cursor = Cursors.Default;
			}
		}
		#endregion
		
		#region Validations that check search type
		private void allContactsRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Choosing All Contacts disables both combo boxes and, once Load has finished, queues
			// SelectAllContacts.
			if (allContactsRadioButton.Checked == true)
			{
				groupComboBox.Enabled = false;
				companyComboBox.Enabled = false;
                if (bInitializing == false)
                {
                    AsyncHandler handler = new AsyncHandler(this.SelectAllContacts);
                    this.BeginInvoke(handler);
                }
			}
		}

		private void selectedGroupRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (selectedGroupRadioButton.Checked == true)
			{
				// Unlike the combo handlers, this one does not check bInitializing, so checking
				// the radio button always queues a reload for the current group.
				groupComboBox.Enabled = true;
				companyComboBox.Enabled = false;
                AsyncHandler handler = new AsyncHandler(this.SelectGroup);
                this.BeginInvoke(handler);
			}
		}

		private void selectedCompanyRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (this.selectedCompanyRadioButton.Checked == true)
			{
				groupComboBox.Enabled = false;
				// Also queues the reload without checking bInitializing.
				companyComboBox.Enabled = true;
                AsyncHandler handler = new AsyncHandler(this.SelectCompany);
                this.BeginInvoke(handler);
			}
		}


		#endregion

		private void AttachContacts_Shown(object sender, EventArgs e)
		{
            // Focus starts in the search box so the user can start typing a name right away.
            lookupEditControl.Focus();
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only when disposing is true.
			if( disposing )
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachContacts));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.buttontableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.companyComboBox = new System.Windows.Forms.ComboBox();
            this.selectedCompanyRadioButton = new System.Windows.Forms.RadioButton();
            this.groupComboBox = new System.Windows.Forms.ComboBox();
            this.selectedGroupRadioButton = new System.Windows.Forms.RadioButton();
            this.allContactsRadioButton = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.lookupEditControl = new System.Windows.Forms.TextBox();
            this.addAllButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.removeAllButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.listFromGrid = new Act.Shared.Windows.Forms.ActFlexGrid();
            this.membersSelectedGrid = new Act.Shared.Windows.Forms.ActFlexGrid();
            this.chooseFromLabel = new System.Windows.Forms.Label();
            this.buttontableLayoutPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listFromGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.membersSelectedGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // buttontableLayoutPanel
            // 
            resources.ApplyResources(this.buttontableLayoutPanel, "buttontableLayoutPanel");
            this.buttontableLayoutPanel.Controls.Add(this.btnOK, 0, 0);
            this.buttontableLayoutPanel.Controls.Add(this.btnCancel, 1, 0);
            this.buttontableLayoutPanel.Name = "buttontableLayoutPanel";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.companyComboBox);
            this.groupBox1.Controls.Add(this.selectedCompanyRadioButton);
            this.groupBox1.Controls.Add(this.groupComboBox);
            this.groupBox1.Controls.Add(this.selectedGroupRadioButton);
            this.groupBox1.Controls.Add(this.allContactsRadioButton);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // companyComboBox
            // 
            resources.ApplyResources(this.companyComboBox, "companyComboBox");
            this.companyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.companyComboBox.FormattingEnabled = true;
            this.companyComboBox.Name = "companyComboBox";
            this.companyComboBox.Sorted = true;
            this.companyComboBox.SelectedIndexChanged += new System.EventHandler(this.companyComboBox_SelectedIndexChanged);
            // 
            // selectedCompanyRadioButton
            // 
            resources.ApplyResources(this.selectedCompanyRadioButton, "selectedCompanyRadioButton");
            this.selectedCompanyRadioButton.Name = "selectedCompanyRadioButton";
            this.selectedCompanyRadioButton.TabStop = true;
            this.selectedCompanyRadioButton.UseVisualStyleBackColor = true;
            this.selectedCompanyRadioButton.CheckedChanged += new System.EventHandler(this.selectedCompanyRadioButton_CheckedChanged);
            // 
            // groupComboBox
            // 
            resources.ApplyResources(this.groupComboBox, "groupComboBox");
            this.groupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.groupComboBox.FormattingEnabled = true;
            this.groupComboBox.Name = "groupComboBox";
            this.groupComboBox.Sorted = true;
            this.groupComboBox.SelectedIndexChanged += new System.EventHandler(this.groupComboBox_SelectedIndexChanged);
            // 
            // selectedGroupRadioButton
            // 
            resources.ApplyResources(this.selectedGroupRadioButton, "selectedGroupRadioButton");
            this.selectedGroupRadioButton.Name = "selectedGroupRadioButton";
            this.selectedGroupRadioButton.TabStop = true;
            this.selectedGroupRadioButton.UseVisualStyleBackColor = true;
            this.selectedGroupRadioButton.CheckedChanged += new System.EventHandler(this.selectedGroupRadioButton_CheckedChanged);
            // 
            // allContactsRadioButton
            // 
            resources.ApplyResources(this.allContactsRadioButton, "allContactsRadioButton");
            this.allContactsRadioButton.Name = "allContactsRadioButton";
            this.allContactsRadioButton.TabStop = true;
            this.allContactsRadioButton.UseVisualStyleBackColor = true;
            this.allContactsRadioButton.CheckedChanged += new System.EventHandler(this.allContactsRadioButton_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lookupEditControl
            // 
            resources.ApplyResources(this.lookupEditControl, "lookupEditControl");
            this.lookupEditControl.Name = "lookupEditControl";
            this.lookupEditControl.TextChanged += new System.EventHandler(this.lookupEditControl_TextChanged);
            // 
            // addAllButton
            // 
            resources.ApplyResources(this.addAllButton, "addAllButton");
            this.addAllButton.Name = "addAllButton";
            this.addAllButton.UseVisualStyleBackColor = true;
            this.addAllButton.Click += new System.EventHandler(this.addAllButton_Click);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // removeAllButton
            // 
            resources.ApplyResources(this.removeAllButton, "removeAllButton");
            this.removeAllButton.Name = "removeAllButton";
            this.removeAllButton.UseVisualStyleBackColor = true;
            this.removeAllButton.Click += new System.EventHandler(this.removeAllButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // listFromGrid
            // 
            this.listFromGrid.AllowEditing = false;
            resources.ApplyResources(this.listFromGrid, "listFromGrid");
            this.listFromGrid.AutoResize = false;
            this.listFromGrid.BackColor = System.Drawing.SystemColors.Window;
            this.listFromGrid.DefaultModeSelectionMode = Act.Shared.Windows.Forms.ActFlexGridSelectionMode.None;
            this.listFromGrid.DrawMode = C1.Win.C1FlexGrid.DrawModeEnum.OwnerDraw;
            this.listFromGrid.ExtendLastCol = true;
            this.listFromGrid.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.None;
            this.listFromGrid.ForeColor = System.Drawing.SystemColors.WindowText;
            this.listFromGrid.InputKeys = null;
            this.listFromGrid.KeyActionEnter = C1.Win.C1FlexGrid.KeyActionEnum.None;
            this.listFromGrid.Name = "listFromGrid";
            this.listFromGrid.Rows.Count = 1;
            this.listFromGrid.ScrollTrack = false;
            this.listFromGrid.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.ListBox;
            this.listFromGrid.Styles = new C1.Win.C1FlexGrid.CellStyleCollection(resources.GetString("listFromGrid.Styles"));
            this.listFromGrid.Tree.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.listFromGrid.DoubleClick += new System.EventHandler(this.listFromGrid_DoubleClick);
            this.listFromGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listFromGrid_KeyDown);
            this.listFromGrid.AfterSort += new C1.Win.C1FlexGrid.SortColEventHandler(this.listFromGrid_AfterSort);
            this.listFromGrid.OwnerDrawCell += new C1.Win.C1FlexGrid.OwnerDrawCellEventHandler(this.grid_OwnerDrawCell);
            this.listFromGrid.SelChange += new System.EventHandler(this.listFromGrid_SelChange);
            this.listFromGrid.BeforeSort += new C1.Win.C1FlexGrid.SortColEventHandler(this.listFromGrid_BeforeSort);
            // 
            // membersSelectedGrid
            // 
            this.membersSelectedGrid.AllowEditing = false;
            resources.ApplyResources(this.membersSelectedGrid, "membersSelectedGrid");
            this.membersSelectedGrid.AutoResize = false;
            this.membersSelectedGrid.BackColor = System.Drawing.SystemColors.Window;
            this.membersSelectedGrid.DefaultModeSelectionMode = Act.Shared.Windows.Forms.ActFlexGridSelectionMode.None;
            this.membersSelectedGrid.ExtendLastCol = true;
            this.membersSelectedGrid.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.None;
            this.membersSelectedGrid.ForeColor = System.Drawing.SystemColors.WindowText;
            this.membersSelectedGrid.InputKeys = null;
            this.membersSelectedGrid.Name = "membersSelectedGrid";
            this.membersSelectedGrid.Rows.Count = 1;
            this.membersSelectedGrid.ScrollTrack = false;
            this.membersSelectedGrid.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.ListBox;
            this.membersSelectedGrid.Styles = new C1.Win.C1FlexGrid.CellStyleCollection(resources.GetString("membersSelectedGrid.Styles"));
            this.membersSelectedGrid.Tree.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.membersSelectedGrid.DoubleClick += new System.EventHandler(this.removeButton_Click);
            this.membersSelectedGrid.GridChanged += new C1.Win.C1FlexGrid.GridChangedEventHandler(this.memberGrid_GridChanged);
            // 
            // chooseFromLabel
            // 
            resources.ApplyResources(this.chooseFromLabel, "chooseFromLabel");
            this.chooseFromLabel.Name = "chooseFromLabel";
            // 
            // AttachContacts
            // 
            this.AcceptButton = this.addButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.CausesValidation = false;
            this.Controls.Add(this.chooseFromLabel);
            this.Controls.Add(this.membersSelectedGrid);
            this.Controls.Add(this.listFromGrid);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.removeAllButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.addAllButton);
            this.Controls.Add(this.lookupEditControl);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttontableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AttachContacts";
            this.ShowIcon = false;
            this.Shown += new System.EventHandler(this.AttachContacts_Shown);
            this.Load += new System.EventHandler(this.AttachContacts_Load);
            this.buttontableLayoutPanel.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listFromGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.membersSelectedGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// Parameterless callback type used to pass SelectGroup, SelectCompany and
        /// SelectAllContacts to BeginInvoke.
        /// </summary>
        private delegate void AsyncHandler();
        #endregion

	}
}
