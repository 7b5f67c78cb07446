using System.Collections.Generic;
using System.Windows.Forms;
using DalviDor.Dialogs;

namespace DalviDor.Services;

/// <summary>
/// Shows toast pop-ups and the connection-failure window, keeping open toasts alive until they
/// close.
/// </summary>
public class NotificationService : INotificationService
{
    private FailedToConnectMessageForm _unableToConnectForm;

    public void ShowNotification(string title, string message)
    {
        var toast = new ToastForm(title, message)
        {
            TopMost = true
        };
        toast.FormClosed += Form_FormClosed;
        // Keyed by the toast's Key, so adding a second toast with a key already present throws.
        _notifications.Add(toast.Key, toast);

        toast.ShowNotifications();
    }

    private readonly Dictionary<string, Form> _notifications = new();

    /// <summary>
    /// Drops the closed toast from the open set and releases it.
    /// </summary>
    private void Form_FormClosed(object sender, FormClosedEventArgs e)
    {
        var f = sender as ToastForm;
        if (f == null)
            return;

        _notifications.Remove(f.Key);

        f.Dispose();
    }

    /// <summary>
    /// Each call replaces the field with the newest failure window; each window is released when it
    /// closes.
    /// </summary>
    public void ShowUnableToConnectNotification()
    {
        _unableToConnectForm = new FailedToConnectMessageForm();
        _unableToConnectForm.Closed += UnableToConnectForm_Closed;
        _unableToConnectForm.Show();
    }

    /// <summary>
    /// Unhooks and disposes the window that closed, and clears the field when it holds that window,
    /// so the window can be garbage collected.
    /// </summary>
    private void UnableToConnectForm_Closed(object sender, System.EventArgs e)
    {
        var form = (FailedToConnectMessageForm)sender;
        form.Closed -= UnableToConnectForm_Closed;
        form.Dispose();
        if (_unableToConnectForm == form)
            _unableToConnectForm = null;
    }
}
