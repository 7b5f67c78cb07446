/*
 * A toast that ShowNotifications places at the bottom-right of the primary screen's working area
 * and closes when its timer first ticks. The timer is the Windows Forms timer, so Close runs on
 * the form's UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DalviDor.Dialogs
{
    /// <summary>
    /// A small pop-up in the corner of the screen that closes itself after a few seconds.
    /// </summary>
    public class ToastForm : Form
    {
        /// <summary>
        /// Runs for 3000 ms, counted from ShowNotifications and not from construction.
        /// </summary>
        private readonly Timer _timer = new Timer { Interval = 3000 };

        public ToastForm(string title, string message)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(300, 100);
            Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            _timer.Tick += (s, e) => Close();
        }

        /// <summary>
        /// A new GUID for each instance, so each toast gets its own key.
        /// </summary>
        public string Key { get; } = Guid.NewGuid().ToString();

        public void ShowNotifications()
        {
            var area = Screen.PrimaryScreen.WorkingArea;
            // Uses the Size set in the constructor: with a 300 × 100 form, the corner sits 300
            // pixels left of and 100 above the area's bottom-right.
            Location = new Point(area.Right - Width, area.Bottom - Height);
            Show();
            _timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            // The timer has no container, so the form disposes it here. Closing a form shown with
            // Show disposes the form, which also stops the timer.
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
