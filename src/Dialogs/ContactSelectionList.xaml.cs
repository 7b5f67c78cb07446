/*
 * Loads the contact selection list's XAML and then sets the captions of its add and remove buttons
 * from localized resources.
 */
using DalviDor.Properties;
using System.Windows.Controls;

namespace DalviDor.Dialogs
{
    /// <summary>
    /// Interaction logic for ContactSelectionList.xaml
    /// </summary>
    public partial class ContactSelectionList : UserControl
    {
        public ContactSelectionList()
        {
            InitializeComponent();
            Localize();
        }

        /// <summary>
        /// Must run after InitializeComponent, which creates the named buttons it writes to.
        /// </summary>
        private void Localize()
        {
            AddSelectedButton.Content = DalviDor.Properties.Resources.ContactSelectionList_AddSelectedButton_Content;
            RemoveSelectedButton.Content = DalviDor.Properties.Resources.ContactSelectionList_RemoveSelectedButton_Content;
        }
    }
}
