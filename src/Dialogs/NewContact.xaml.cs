/*
 * A WPF dialog that collects a new contact's details in text boxes and, when OK is clicked, copies
 * them into a Contact contract object that the caller reads through TheContact after ShowDialog
 * returns. Labels and buttons take their captions from resource strings once the XAML controls
 * exist. TheContact stays null if the dialog is cancelled or closed, because only the OK handler
 * builds it.
 */
using DalviDor.Properties;
using System.Windows;

namespace DalviDor.Dialogs
{
    public partial class NewContact : Window
    {
        /// <summary>
        /// Stays null until BuildTheContact runs.
        /// </summary>
        internal Act.Outlook.WebAPI.Contracts.Contact theContact = null;

        /// <summary>
        /// This is the constructor for the dialog. This will display the
        /// form and allow the user to enter data to create a contact.
        /// </summary>
        public NewContact()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the labels and buttons that
            // InitializeStrings writes to.
            InitializeStrings();
        }

        /// <summary>
        /// Write-only, so the caller can prefill the email box before showing the dialog.
        /// </summary>
        internal string NewContact_EmailAddress
        {
            set { txtEmail.Text = value; }
        }

        internal string NewContact_ContactName
        {
            set { txtContact.Text = value; }
        }

        /// <summary>
        /// Setting Owner to this process's main window handle makes the host window the dialog's
        /// owner, so the modal dialog stays above it. This method only hides Window.ShowDialog, so
        /// a call made through a Window reference runs the base version without setting the owner.
        /// </summary>
        public new bool? ShowDialog(bool doInterop)
        {
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            helper.Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            return base.ShowDialog();
        }

        private void InitializeStrings()
        {
            lblCompany.Content = Properties.Resources.CompanyLabel;
            lblContact.Content = Properties.Resources.ContactLabel;
            lblTitle.Content = Properties.Resources.TitleLabel;
            lblPhone.Content = Properties.Resources.PhoneLabel;
            lblAddress.Content = Properties.Resources.AddressLabel;
            lblAddress2.Content = Properties.Resources.Address2Label;
            lblCity.Content = Properties.Resources.CityLabel;
            lblState.Content = Properties.Resources.State_Label;
            lblZipCode.Content = Properties.Resources.ZipCodeLabel;
            lblCountry.Content = Properties.Resources.CountryLabel;
            lblMobile.Content = Properties.Resources.MobileLabel;
            lblFax.Content = Properties.Resources.FaxLabel;
            lblEmail.Content = Properties.Resources.EmailLabel;
            lblWebsite.Content = Properties.Resources.WebsiteLabel;
            cbPrivate.Content = Properties.Resources.PrivateCheck;
            // The OK button and the heading share one caption string.
            btnOK.Content = Properties.Resources.ActRibbon_CreateContact;
            btnCancel.Content = Properties.Resources.CancelButton;
            lblCreateContact.Content = Properties.Resources.ActRibbon_CreateContact;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The contact is built before DialogResult is set, because setting DialogResult closes
            // the modal dialog and the caller then reads TheContact.
            BuildTheContact();
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public Act.Outlook.WebAPI.Contracts.Contact TheContact
        {
            get { return theContact; }
        }


        /// <summary>
        /// Takes all of the data from the dialog's forms
        /// and builds a contact object.
        /// </summary>
        internal void BuildTheContact()
        {
            // Each call replaces any earlier contact. Line3 is always an empty string, and
            // IsPrivate keeps the checkbox's nullable IsChecked value as it is.
            theContact = new Act.Outlook.WebAPI.Contracts.Contact()
            {
                FullName = txtContact.Text,
                Company = txtCompany.Text,
                JobTitle = txtTitle.Text,
                BusinessPhone = txtPhone.Text,
                BusinessExtension = txtExt.Text,
                MobilePhone = txtMobile.Text,
                FaxPhone = txtFax.Text,
                EmailAddress = txtEmail.Text,
                Website = txtWebSite.Text,
                BusinessAddress = new Act.Outlook.WebAPI.Contracts.Address()
                {
                    Line1 = txtAddress1.Text,
                    Line2 = txtAddress2.Text,
                    Line3 = "",
                    City = txtCity.Text,
                    State = txtState.Text,
                    PostalCode = txtZipCode.Text,
                    Country = txtCountry.Text
                },
                IsPrivate = cbPrivate.IsChecked
            };
        }
    }
}
