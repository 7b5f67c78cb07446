using System;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DalviDor
{
    /// <summary>
    /// Wraps the Outlook application the add-in runs in, and carries what the add-in reads from a
    /// mail item when it records it as history.
    /// </summary>
    public class OutlookApplication
    {
        private readonly Outlook.Application _application;

        public OutlookApplication(Outlook.Application application)
        {
            _application = application;
        }

        public Outlook.NameSpace Session => _application.Session;

        /// <summary>
        /// The folder a mail item sits under; Other is any folder but the Inbox and Sent Items.
        /// </summary>
        public enum MailItemRootFolder
        {
            Inbox,
            Sent,
            Other
        }

        public class MailItemData
        {
            public MailItemRootFolder MailItemRootFolder { get; set; }
            public DateTime ReceivedTime { get; set; }
            public DateTime SentOn { get; set; }
            public bool manualAttach { get; set; }
            public string Subject { get; set; }
            public string HTMLBody { get; set; }
            /// <summary>Path of the message saved as a .msg file.</summary>
            public string MSGFileName { get; set; }
        }

        /// <summary>
        /// Releases a COM reference; null and objects that are not COM objects are left alone.
        /// </summary>
        public static int _ReleaseComObject(object item)
        {
            return item != null && Marshal.IsComObject(item) ? Marshal.ReleaseComObject(item) : 0;
        }
    }
}
