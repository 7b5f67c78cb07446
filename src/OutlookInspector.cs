/*
 * Wraps one Outlook inspector window. Closing the window is passed on as this object's Close
 * event, with the wrapper as sender. RaiseInvalidateControl raises InvalidateControl, and the
 * object handles that event itself by asking the current ribbon to invalidate the named control.
 * Unlike the explorer wrapper, it follows no other window events.
 */
using System;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

namespace DalviDor
{
    public class OutlookInspector
    {
        public class InvalidateEventArgs : EventArgs
        {
            private string m_ControlID;

            public InvalidateEventArgs(string controlID)
            {
                m_ControlID = controlID;
            }

            public Office.IRibbonUI RibbonUI
            {
                get
                {
                    // Looked up on each access. It is null when no ribbon is active, and the
                    // invalidate call then becomes a no-op.
                    return Globals.Ribbons.ActRibbon?.RibbonUI;
                }
            }

            public string ControlID
            {
                get
                {
                    return m_ControlID;
                }
            }

        }

        private const string LOG_SOURCE = "OutlookInspector";
        /// <summary>
        /// Read once, when the class is first used, so the add-in's logger must exist before any
        /// inspector is wrapped.
        /// </summary>
        private static readonly Logger _log = Globals.ThisAddIn._log;

        private Outlook.Inspector m_Inspector;

        private Outlook.MailItem m_Mail;
        private Outlook.AppointmentItem m_Appointment;
        private Outlook.ContactItem m_Contact;
        private Outlook.ContactItem m_Task;

        public event EventHandler Close;
        public event EventHandler<InvalidateEventArgs> InvalidateControl;

        /// <summary>
        /// Keeps the window and wires its handler; Close is raised when the window closes.
        /// </summary>
        public OutlookInspector(Outlook.Inspector inspector)
        {
            m_Inspector = inspector;
            ((Outlook.InspectorEvents_10_Event)m_Inspector).Close += () => Close?.Invoke(this, EventArgs.Empty);
            // The close subscription above casts to InspectorEvents_10_Event because Inspector has
            // both a Close method and a Close event. Subscribing to its own event lets
            // RaiseInvalidateControl reach the ribbon.
            InvalidateControl += OutlookInspector_InvalidateControl;
        }

        /*
       * Handler for the Inspector InvalidateControl event.
       */
        private void OutlookInspector_InvalidateControl(object sender, InvalidateEventArgs e)
        {
            OutlookInspector inspector = null;
            try
            {
                _log.WriteDebug(LOG_SOURCE, $">>OutlookInspector_InvalidateControl({e.ControlID})");
                // A sender that is not an OutlookInspector makes this cast throw. The catch logs
                // it and nothing is invalidated.
                inspector = (OutlookInspector)sender;
                _log.WriteDebug(LOG_SOURCE, $"OutlookInspector_InvalidateControl({inspector?.GetHashCode()}): {e.ControlID}");
                e?.RibbonUI?.InvalidateControl(e.ControlID);
                _log.WriteDebug(LOG_SOURCE, $"<<OutlookInspector_InvalidateControl({inspector?.GetHashCode()})");
            }
            catch (Exception exc)
            {
                _log.WriteDebug(LOG_SOURCE, $"!!! OutlookInspector_InvalidateControl: {exc.Message}");
            }
            finally
            {
                inspector = null;
            }
        }

        public void RaiseInvalidateControl(string controlID)
        {
            try
            {
                _log.WriteDebug(LOG_SOURCE, $">>OutlookInspector.RaiseInvalidateControl({m_Inspector.GetHashCode()}): {controlID}");
                // Handlers run synchronously, this object's own handler included. If one throws,
                // the later ones are skipped and the exception is logged below.
                InvalidateControl?.Invoke(this, new InvalidateEventArgs(controlID));
                _log.WriteDebug(LOG_SOURCE, $"<<OutlookInspector.RaiseInvalidateControl({m_Inspector.GetHashCode()})");
            }
            catch (Exception exc)
            {
                _log.WriteDebug(LOG_SOURCE, $"!!! OutlookInspector.RaiseInvalidateControl: {exc.Message}");
            }
        }

        internal Outlook.Inspector Inspector
        {
            get
            {
                return m_Inspector;
            }
        }
    }
}
