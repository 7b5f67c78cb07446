/*
 * Loads the recipient control's XAML and then fills all six button captions from localized
 * resources. The To, Cc and Bcc add buttons each get their own text.
 */
using DalviDor.Properties;
using System.Windows.Controls;

namespace DalviDor.Dialogs
{
    /// <summary>
    /// Interaction logic for EmailRecipientControl.xaml
    /// </summary>
    public partial class EmailRecipientControl : UserControl
    {
        public EmailRecipientControl()
        {
            InitializeComponent();
            Localize();
        }

        private void Localize()
        {
            AddToButton.Content = DalviDor.Properties.Resources.EmailRecipientControl_AddToButton_Content;
            AddCcButton.Content = DalviDor.Properties.Resources.EmailRecipientControl_AddCcButton_Content;
            AddBccButton.Content = DalviDor.Properties.Resources.EmailRecipientControl_AddBccButton_Content;
            // The three clear buttons share one caption.
            ToClearButton.Content = DalviDor.Properties.Resources.EmailRecipientControl_ClearButton_Content;
            CcClearButton.Content = DalviDor.Properties.Resources.EmailRecipientControl_ClearButton_Content;
            BccClearButton.Content = DalviDor.Properties.Resources.EmailRecipientControl_ClearButton_Content;
        }
    }
}
