/*
 * A fixed-size message box, centred on the screen, with a label that fills the space above a
 * bottom-docked OK button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DalviDor.Dialogs
{
    /// <summary>
    /// Tells the user that the CRM's Web API could not be reached.
    /// </summary>
    public class FailedToConnectMessageForm : Form
    {
        public FailedToConnectMessageForm()
        {
            Text = "Unable to connect";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(360, 140);
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            // The button's DialogResult closes the form only when it is shown modally; this
            // handler also closes it when it is shown with Show.
            ok.Click += (s, e) => Close();
            Controls.Add(new Label { Text = "The add-in could not connect to the Web API. Check the server address and your sign-on details.", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            // The Fill label was added first, so it takes the space left after the later-added,
            // bottom-docked button is laid out.
            Controls.Add(ok);
            // Pressing Enter clicks OK.
            AcceptButton = ok;
        }
    }
}
