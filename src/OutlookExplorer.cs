/*
 * Wraps one Outlook explorer window. The constructor subscribes to the window's folder-switch and
 * selection-change events, which only write trace lines, and to its close event, which is passed
 * on as this object's own Close event with the wrapper as sender. Ribbon refresh runs the other
 * way: RaiseInvalidateControl raises InvalidateControl, and the object's own handler asks the
 * current ribbon to invalidate the named control. The folder, selection and invalidate handlers
 * log their exceptions rather than passing them to the caller.
 */
using System;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office;
using Office = Microsoft.Office.Core;

namespace DalviDor
{
    public class OutlookExplorer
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
                    // Read from Globals.Ribbons each time the property is used, not when the args
                    // are built, so it returns whatever ribbon exists at invalidation time. When
                    // there is none the value is null, and the handler's null-conditional call
                    // then does nothing.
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

        private const string LOG_SOURCE = "OutlookExplorer";
        /// <summary>
        /// Read once, when this class is first used, so the add-in's logger must already exist by
        /// then.
        /// </summary>
        private static readonly Logger _log = Globals.ThisAddIn._log;

        private Outlook.Explorer m_Explorer;

        public event EventHandler Close;
        public event EventHandler<InvalidateEventArgs> InvalidateControl;

        /// <summary>
        /// Keeps the window and wires its handlers; Close is raised when the window closes.
        /// </summary>
        public OutlookExplorer(Outlook.Explorer explorer)
        {
            m_Explorer = explorer;
            m_Explorer.FolderSwitch += OutlookExplorer_FolderSwitch;
            m_Explorer.SelectionChange += OutlookExplorer_SelectionChange;
            ((Outlook.ExplorerEvents_10_Event)m_Explorer).Close += () => Close?.Invoke(this, EventArgs.Empty);
            // The close subscription above casts to ExplorerEvents_10_Event because Explorer has
            // both a Close method and a Close event. The self-subscription here lets
            // RaiseInvalidateControl reach the ribbon even when nothing else listens.
            InvalidateControl += OutlookExplorer_InvalidateControl;
        }

        private void OutlookExplorer_FolderSwitch()
        {
            try
            {
                // The >> and << lines mark entry and exit, with the explorer's hash code telling
                // windows apart. Lines starting with !!! record caught exceptions.
                _log.WriteDebug(LOG_SOURCE, $">>OutlookExplorer_FolderSwitch({m_Explorer.GetHashCode()})");
                _log.WriteDebug(LOG_SOURCE, $"OutlookExplorer_FolderSwitch: CurrentFolder.Name = {m_Explorer.CurrentFolder.Name}");
                _log.WriteDebug(LOG_SOURCE, $"<<OutlookExplorer_FolderSwitch({m_Explorer.GetHashCode()})");
            }
            catch (Exception exc)
            {
                _log.WriteDebug(LOG_SOURCE, $"!!! OutlookExplorer_FolderSwitch: {exc.Message}");
            }
        }

        private void OutlookExplorer_SelectionChange()
        {
            try
            {
                _log.WriteDebug(LOG_SOURCE, $">>OutlookExplorer_SelectionChange({m_Explorer.GetHashCode()})");
                _log.WriteDebug(LOG_SOURCE, $"OutlookExplorer_SelectionChange: Select.Count = {m_Explorer.Selection.Count}");
                _log.WriteDebug(LOG_SOURCE, $"<<OutlookExplorer_SelectionChange({m_Explorer.GetHashCode()})");
            }
            catch (Exception exc)
            {
                _log.WriteDebug(LOG_SOURCE, $"!!! OutlookExplorer_SelectionChange: {exc.Message}");
            }
        }

        private void OutlookExplorer_InvalidateControl(Object sender, InvalidateEventArgs e)
        {
            OutlookExplorer explorer = null;
            try
            {
                _log.WriteDebug(LOG_SOURCE, $">>OutlookExplorer_InvalidateControl({e.ControlID})");
                // A sender of another type makes this cast throw, and the catch then logs it
                // without touching the ribbon. RaiseInvalidateControl always passes this object as
                // the sender.
                explorer = (OutlookExplorer)sender;
                _log.WriteDebug(LOG_SOURCE, $"OutlookExplorer_InvalidateControl({explorer?.GetHashCode()})");
                // IRibbonUI.InvalidateControl makes Office call that control's ribbon callbacks
                // again, so its state is recomputed.
                e?.RibbonUI?.InvalidateControl(e.ControlID);
                _log.WriteDebug(LOG_SOURCE, $"<<OutlookExplorer_InvalidateControl({e.ControlID})");
            }
            catch (Exception exc)
            {
                _log.WriteDebug(LOG_SOURCE, $"!!! OutlookExplorer_InvalidateControl: {exc.Message}");
            }
            finally
            {
                explorer = null;
            }
        }

        /// <summary>
        /// Subscribers run synchronously on the calling thread. If one of them throws, the later
        /// ones are skipped and the exception is logged here.
        /// </summary>
        public void RaiseInvalidateControl(string controlID)
        {
            try
            {
                _log.WriteDebug(LOG_SOURCE, $">>OutlookExplorer_RaiseInvalidateControl({m_Explorer.GetHashCode()}): {controlID}");
                InvalidateControl?.Invoke(this, new InvalidateEventArgs(controlID));
                _log.WriteDebug(LOG_SOURCE, $"<<OutlookExplorer_RaiseInvalidateControl({m_Explorer.GetHashCode()})");
            }
            catch (Exception exc)
            {
                _log.WriteDebug(LOG_SOURCE, $"OutlookExplorer_RaiseInvalidateControl: {exc.Message}");
            }
        }

        public Outlook.Explorer Explorer
        {
            get
            {
                return m_Explorer;
            }
        }

        public Outlook.Folder CurrentFolder
        {
            get
            {
                // Null when the current folder is not an Outlook.Folder, because the as cast does
                // not throw.
                return m_Explorer.CurrentFolder as Outlook.Folder;
            }
        }
        
        internal Outlook.Selection Selection
        {
            get
            {
                return m_Explorer.Selection;
            }
        }
    }
}
