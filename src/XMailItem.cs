using System;
using System.Collections.Generic;

using System.Windows.Forms;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;

using Act.Framework.Contacts;
using Act.Shared;
using Act.Shared.Win32;

using Act.Outlook.Service;
using Act.Outlook.Service.Interfaces;
using Act.Outlook.Service.Shared;
using Act.Outlook.Service.Installer;


namespace DalviDor {
	// ***************************************************************
	// ******************** Outlook MailItem Class ********************
	// ****************************************************************


	// This class exposes the Outlook Inspector
	internal partial class XMailItem : COMObject, IDisposable {
		private CommandBarsHandler commandBarManager;
		private InspectorHandler inspectorHandler;
		private GetActiveInspector getInspectorCallback;
		internal Contact[] attachContacts;

		// Event posted when outlook Inspector closes
		internal event XEventHandler Item_Closed;

		/// <summary>
		/// Chains to the main constructor first, so the handlers exist before any open or activate
		/// logic runs.
		/// </summary>
		internal XMailItem(object Item, Inspector inspector, List<InspectorHandler> handlerArray, GetActiveInspector getInspectorCallback, bool alreadyOpen)
			: this(Item, inspector, handlerArray, getInspectorCallback) {
			// An inspector that was already open raises no Open or Activate event of its own. Both
			// handlers are run by hand so the toolbar is hooked up and this item becomes the
			// active one.
			if(alreadyOpen) {
				bool cancel = false;
				myMailItem_Open(ref cancel);
				myInspector_InspectorEvents_Event_Activate();
			}
		}

		/// <summary>
		/// Starts from the configured defaults, and a toolbar combo overrides a default only when
		/// its text matches a known resource string. Any other text, or a missing combo, leaves the
		/// default in place. Returns null when there is no inspector.
		/// </summary>
		internal ACTHistoryInfo HistoryInfo {
			get {
				if(InspectorClass == null)
					return null;

				CommandBarComboBox historyTypeCombo = null;
				CommandBarComboBox privateCombo = null;

				IConfigurationService service = ConfigurationService;
				bool historyPrivate = service.HistoryPrivateOption;
				RecordHistoryOption historyType = service.DefaultRecordHistoryOption;
				try {
					commandBarManager.GetToolbarControls(InspectorClass, ref historyTypeCombo, ref privateCombo);
					if(historyTypeCombo != null) {
						if(GlobalResource.RecordHistoryString.Equals(historyTypeCombo.Text))
							historyType = RecordHistoryOption.AddHistory;
						else if(GlobalResource.DoNotRecordHistoryString.Equals(historyTypeCombo.Text))
							historyType = RecordHistoryOption.DoNotAddHistory;
					}
					if(privateCombo != null) 
						historyPrivate = GlobalResource.Private.Equals(privateCombo.Text);
				}
				catch(System.Exception ex) {
					// A failure while reading the toolbar is logged and the defaults are returned,
					// so closing or sending the item is not blocked.
					LogException(ex, false);
				}
				finally {
					// The combos are COM objects fetched for this call only, so they are released
					// here whether or not the read succeeded.
					ReleaseComObject(privateCombo);
					privateCombo = null;
					ReleaseComObject(historyTypeCombo);
					historyTypeCombo = null;
				}
				return new ACTHistoryInfo(historyType, historyPrivate, attachContacts);
			}
		}


		// Returns the inspector hashcode or zero if the item is null
		internal int InspectorID {
			get {
				if(InspectorClass != null)
					return InspectorClass.GetHashCode();
				else
					return 0;

			}
		}

		// Returns the inspector of the inspector handling class
		private InspectorClass InspectorClass {
			get {
				if(inspectorHandler != null)
					return (InspectorClass)inspectorHandler.Inspector;
				return null;
			}
		}

		// if the mail item is open, then the open is initiated by the code that will hook up the outlook controls
		// The open code will go through making sure that the toolbar button is not null, so we set the active item
		// field here to guarantee that the active item field is set.
		private void myInspector_InspectorEvents_Event_Activate() {
			Connect.ActiveItem = this;
		}

		protected  void OnAttachToActHandler(_CommandBarButton clickedButton, ref bool CancelDefault) {
			ExternalWindow outlookMainWindow = null;
			CommandBarComboBox historyTypeCombo = null;
			CommandBarComboBox privateCombo = null;
			_Inspector myinspector = null;
			
			try {
				// Both the Standard and the Tools toolbar buttons share this handler. Clicks from
				// buttons with other tags are ignored.
				if(!clickedButton.Tag.Equals(AttachStandardTag) && !clickedButton.Tag.Equals(AttachToolsTag))
					return;

				if(AddressBooksAreConfigured() == false)
					return; // capture the handling here

				// The button's grandparent is the inspector when the toolbar belongs to the
				// inspector. When it does not, the callback supplies the active inspector instead.
				myinspector = clickedButton.Parent.Parent as Inspector;
				if(myinspector == null && getInspectorCallback != null)
					myinspector = getInspectorCallback();
				if(myinspector == null)
					return;

				// Get the window handle for the outlook contact window
				IOleWindow oleWnd = myinspector as IOleWindow;
				if(oleWnd != null) {
					try {
						outlookMainWindow = new ExternalWindow(oleWnd.GetWindow());
					}
					catch(System.Exception) {
						// When the OLE window handle cannot be read, the window is looked up by
						// its caption.
						outlookMainWindow = new ExternalWindow(GetInspectorHWnd(myinspector.Caption));
					}
				}

				// this code is to handle outlooks 'send&close' option, so we don't
				// really close and get the item from the queue
				bool sendandClose = false;
				// An item that has already been sent cannot have its history combo take effect, so
				// it is queued for manual attachment instead.
				if(myMailItem != null)
					if(myMailItem.Sent == true)
						sendandClose = true;


				// Open the ACT! relate object window and invoke paste
				string[] attachNames = new String[1];
				if(myMailItem != null)
					attachNames[0] = myMailItem.SenderName;

				Contact[] contacts = GetAttachContacts(outlookMainWindow, attachNames);

				if(contacts != null && contacts.Length > 0) {
					commandBarManager.GetToolbarControls(myinspector, ref historyTypeCombo, ref privateCombo);
					
					// For an unsent item with a history combo, the combo is set to record history and
					// the contacts are kept. HistoryInfo then picks both up when the item is sent.
					if(sendandClose == false && historyTypeCombo != null) {
						// This code is the common case, the user is creating a new item
						historyTypeCombo.ListIndex = CommandBarsHandler.RECORD_HISTORY_INDEX;
						attachContacts = contacts;
					}
					else {
						IConfigurationService configSvc = ConfigurationService;
						bool privateOption = configSvc.HistoryPrivateOption;
						if(privateCombo != null)
							privateOption = GlobalResource.Private.Equals(privateCombo.Text);
						// The private flag comes from the toolbar when its combo exists, and from
						// configuration otherwise.
						AddItemToQueue(myMailItem, OutlookHistoryType.AttachManual, contacts, privateOption);
					}
				}
			}
			catch(System.Exception ex) {
				LogException(ex);
			}
			finally {
				// The finally block releases every COM object fetched in this handler, including
				// on an early return.
				ReleaseComObject(privateCombo);
				privateCombo = null;
				ReleaseComObject(historyTypeCombo);
				historyTypeCombo = null;
				ReleaseComObject(myinspector);
				myinspector = null;
			}
		}

		protected void OnCreateActContactHandler(_CommandBarButton clickedButton, ref bool cancel) {
			try {
				if(clickedButton.Tag.Equals(CreateContactStandardTag) == false &&
					clickedButton.Tag.Equals(CreateContactToolsTag) == false)
					return;

				if(AddressBooksAreConfigured() == false)
					return; // capture the handling here
			
				_Inspector	myinspector = clickedButton.Parent.Parent as Inspector;
				if(myinspector == null && getInspectorCallback != null)
					myinspector = getInspectorCallback();
				if(myinspector == null)
					return;

				if(myinspector != null) {
					IntPtr inspectorHandle;
					// Get the window handle for the inspector window
					if(myinspector.IsWordMail() == false) {
						IOleWindow oleWnd = myinspector as IOleWindow;
						inspectorHandle = oleWnd.GetWindow();
					}
					else 
						inspectorHandle = GetInspectorHWnd(myinspector.Caption);
				
					MailItem item = myinspector.CurrentItem as MailItem;	
					CreateACTContact(inspectorHandle, item);
				}
			}
			catch(System.Exception ex) {
				LogException(ex);
			}
		}


		private IntPtr GetInspectorHWnd(string caption) {
			// Finds a top-level window with this class name and the inspector's caption. If no
			// window matches, the result is IntPtr.Zero.
			IntPtr inspectorWindow = User32.FindWindow("rctrl_renwnd32", caption);
			return inspectorWindow;
		}

		// Implement the dispose code for the IDisposable interface
		public void Dispose() {
			CleanUp();
		}

		
		#region Debugging properties and methods
		private MailItem myMailItem {
			get {
				if(inspectorHandler != null)
					return (MailItem)inspectorHandler.CurrentItem;
				return null;
			}
		}
		#endregion

		// Added resource release code, very important !
		private void CleanUp() {
			// Cleanup the event code
			try {
				if(commandBarManager != null) {
					commandBarManager.Dispose();
					commandBarManager = null;
				}
			}
			catch(System.Exception ex) {
				LogException(ex);
			}
		}
		// Returns inspector window handle
		// win2k and newer
		private IntPtr GetMailItemHWnd() {
			if(InspectorClass == null)
				return IntPtr.Zero;

			User32.FindWindow(null, InspectorClass.Caption);
			return GetMailItemHWnd(InspectorClass.Caption);
		}

		// Returns inspector window handle
		private IntPtr GetMailItemHWnd(string caption) {
			IntPtr inspectorWindow = User32.FindWindow(null, caption);
			return inspectorWindow;
		}

		protected virtual _Inspector GetInspector() {
			if(inspectorHandler != null)
				return inspectorHandler.Inspector;
			else
				return null;
		}
		
		/// <summary>
		/// Return the hash code for the object, used by Connect for balancing
		/// </summary>
		internal int HashCode {
			get {
				return myID;
			}
		}

		/// <summary>
		/// These are the contacts chosen through the attach button. The value stays null until the
		/// user attaches contacts.
		/// </summary>
		internal Contact[] AttachContacts {
			get {
				return attachContacts;
			}
		}

		/// <summary>
		/// This is an immutable snapshot of the history choices at the moment it was read.
		/// </summary>
		internal class ACTHistoryInfo {
			private RecordHistoryOption historyType = RecordHistoryOption.DoNotAddHistory;
			private bool historyPrivate = false;
			private Contact[] attachContacts = null;
			internal ACTHistoryInfo(RecordHistoryOption historyType, bool historyPrivate, Contact[] attachContacts) {
				this.historyType = historyType;
				this.historyPrivate = historyPrivate;
				this.attachContacts = attachContacts;
			}

			internal RecordHistoryOption HistoryType {
				get {
					return historyType;
				}
			}

			internal bool HistoryPrivate {
				get {
					return historyPrivate;
				}
			}

			internal Contact[] AttachContacts {
				get {
					return attachContacts;
				}
			}
		}
	}

	public delegate void XEventHandler(object sender, XEventArgs e);
}
