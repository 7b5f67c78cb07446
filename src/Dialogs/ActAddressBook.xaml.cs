/*
 * Connects the view model to this WPF window. The model reads the selected rows through a
 * callback, and its close and cancel requests set DialogResult. In a window shown with ShowDialog,
 * that ends the dialog and becomes its return value.
 */
using System.Linq;
using System.Windows;
using Act.Outlook.WebAPI.Contracts;

namespace DalviDor.Dialogs
{
    /// <summary>
    /// The address-book window: shows an ActAddressBookViewModel and answers its callbacks.
    /// </summary>
    public partial class ActAddressBook : Window
    {
        public ActAddressBook(ActAddressBookViewModel viewModel)
        {
            InitializeComponent();
            // The rows must be Contact objects; any other row type makes the cast throw when the
            // list is built.
            viewModel.GetSelectedItemsCallback = () => results.SelectedItems.Cast<Contact>().ToList();
            viewModel.CloseRequestCallback = () => DialogResult = true;
            viewModel.CancelRequestCallback = () => DialogResult = false;
            DataContext = viewModel;
        }
    }
}
