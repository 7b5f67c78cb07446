namespace DalviDor
{
    using System;
    using System.Runtime.InteropServices;

    using Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// Wraps an <see cref="AppointmentItem"/> passed to event handlers and releases
    /// the COM object when disposed.
    /// </summary>
    public class AppointmentData : IDisposable
    {
        /// <summary>
        /// Stores the passed in <see cref="AppointmentItem"/>.
        /// 
        /// Be sure to call Dispose on AppointmentData when finished with the item.
        /// </summary>
        private AppointmentItem _item;

        /// <summary>
        /// A read-only property that returns the AppointmentItem this object wraps
        /// </summary>
        public AppointmentItem Appointment
        {
            // Returns null after Dispose.
            get
            {
                return _item;
            }
        }

        /// <summary>
        /// Wraps an AppointmentItem from an Outlook event handler
        /// </summary>
        public AppointmentData(AppointmentItem item)
        {
            // Takes ownership of the COM reference; the caller must not release it separately.
            _item = item;
        }

        /// <summary>
        /// Dispose AppointmentData
        /// </summary>
        public void Dispose()
        {
            if (_item != null)
            {
                // Releases this wrapper's reference so Outlook can free the item.
                Marshal.ReleaseComObject(_item);
                // Clearing the field makes a second Dispose a no-op.
                _item = null;
            }
        }
    }
}
