/*
 * A user control whose button opens the options form as a modal dialog and disposes it when the
 * dialog closes. A second handler opens a Preferences dialog the same way. A helper reads an
 * install path from the local machine registry.
 */
namespace DalviDor.Controls
{
    using Act.Outlook.Service.Desktop;
    using System;
    using System.Windows.Forms;

    using Microsoft.Win32;

    public partial class OptionsControl : UserControl
    {

        public OptionsControl()
        {
            InitializeComponent();
        }
        private void historyOptionsBtn_Click(object sender, EventArgs e)
        {
            // The using block disposes the form once ShowDialog returns.
            using (Act.Outlook.Service.Desktop.OptionsForm optionsForm = new OptionsForm())
            {
                optionsForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Returns null when the key or the InstallPath value is absent.
        /// </summary>
        private string GetActInstallPath()
        {
            string strValue = null;

            string strSubKey = @"Software\Act\Install"; 
            string strValueName = @"InstallPath";

            using (RegistryKey rkLocalMachine = Registry.LocalMachine)
            {
                using (RegistryKey rkey = rkLocalMachine.OpenSubKey(strSubKey))
                {
                    if (rkey != null)
                    {
                        strValue = (string)rkey.GetValue(strValueName);
                    }
                }
            }
            return strValue;
        }

        private void createContactBtn_Click(object sender, EventArgs e)
        {
            using (DalviDor.Dialogs.Preferences dlg = new DalviDor.Dialogs.Preferences())
            {
                dlg.ShowDialog(this);
            }
        }
    }
}
