/*
 * Connects Outlook mail items to the add-in's message reader, contact dialogs and history queue.
 * Command bar helpers copy buttons and set their faces. The face is set either by converting the
 * image directly or, when isWord is true, by pasting it through the clipboard and then putting
 * back the clipboard's earlier formats. AddItemToQueue saves a mail item as a .msg file in the
 * queue folder and writes a matching XML packet. The packet goes to a temp file first and is moved
 * into place only once it is complete. CreateACTContact reads a message's addresses through the
 * static MessageReader, which all instances share, and passes them to a single-contact dialog or a
 * multi-select form; errors go through LogException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using ActOutlook90;
using System.IO;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Outlook.Service;
using Microsoft.Office.Core;
using Act.Outlook.Service.Interfaces;
using System.Xml;
using System.Drawing;
using Act.Outlook.Message.Reader;
using Act.Shared.Windows.Forms;
using Act.Shared.Win32;
using Act.Outlook.Service.Desktop;
using DalviDor.Dialogs;
using Act.Shared.Images;
using DalviDor.Classes;
using Exception = System.Exception;

namespace DalviDor
{
	/// <summary>
	/// Per-instance state (myID, the lazily created preferences and the dialog form fields) lives
	/// here. The message reader and the Outlook version are static, so every instance shares them.
	/// </summary>
	public class COMObject
	{
		/// <summary>
		/// Prefix for the four bar tag strings below; for example, myID 7 gives "7tools",
		/// "7standard", "7CCstandard" and "7CCTools".
		/// </summary>
		protected int myID;

		#region Static OL Variables

		/// <summary>
		/// Created on the first read of MessageReader and torn down by ReleaseMessageReader.
		/// </summary>
		private static ActOutlook90.MessageReader messageReader;
		#endregion

		#region Protected Static Variables

		/// <summary>
		/// Passed for optional COM arguments so that the callee treats them as omitted, as in the
		/// Copy call in CopyButtonToBar.
		/// </summary>
		protected object missingValue = System.Reflection.Missing.Value;

		#endregion
		
		/// <summary>
		/// The getter creates the reader on first use; assigning null makes the next get build a
		/// fresh one.
		/// </summary>
		protected static MessageReader MessageReader
		{
			get
			{
				if( messageReader == null )
					messageReader = new MessageReader( true );
				return messageReader;
			}
			set 
			{ 
				messageReader = value; 
			}
		}

		/// <summary>
		/// The early return keeps the lazy getter from creating a reader just to shut it down.
		/// Shutdown failures are swallowed so that Dispose and the reset to null still run.
		/// </summary>
		protected static void ReleaseMessageReader()
		{
			if( messageReader == null )
				return;

			try
			{
				MessageReader.Shutdown();
			}
			catch( Exception ) { }

			messageReader.Dispose();
			MessageReader = null;
		}

		/// <summary>
		/// A zero pointer raises ArgumentException before the reader is touched; otherwise the
		/// first call also creates the reader through the getter.
		/// </summary>
		protected static bool InitializeReader( IntPtr namespPtr )
		{
			if( namespPtr == IntPtr.Zero )
				throw new ArgumentException( "namespace pointer can not be a zero pointer", "namespPtr" );
			return MessageReader.Initialize( 0, namespPtr );
		}

		protected static bool InitializeReader()
		{
			return MessageReader.Initialize( 0 );
		}

		/// <summary>
		/// Null is a no-op, and any exception from Marshal.ReleaseComObject is swallowed, so this
		/// method does not throw.
		/// </summary>
		protected void ReleaseComObject( object o )
		{
			if( o == null )
				return;

			try
			{
				try
				{
					Marshal.ReleaseComObject( o );
				}
				catch
				{
					//do nothing
				}
			}
			finally
			{
				o = null;
			}
		}

		/// <summary>
		/// Copy puts a duplicate of button on bar; missingValue leaves the position argument
		/// unspecified.
		/// </summary>
		protected CommandBarButton CopyButtonToBar( CommandBar bar, CommandBarButton button )
		{
			CommandBarButton newButton = ( CommandBarButton )button.Copy( bar, missingValue );
			return newButton;
		}

		/// <summary>
		/// With isWord false, the image is converted to an IPictureDisp and assigned to Picture; if
		/// that fails, the button falls back to caption-only style and the error is shown and
		/// logged. With isWord true, the face is pasted from the clipboard instead.
		/// </summary>
		protected void AddImageToButton( CommandBarButton button, Image buttonBitmap, bool isWord )
		{
			if( isWord.Equals( false ) )
			{
				try
				{
					button.Picture = ConvertImage.Convert( buttonBitmap );
				}
				catch( Exception se )
				{
					button.Style = MsoButtonStyle.msoButtonCaption;
					LogException( se );
				}
			}
			else
			{
				// Records whether PasteFace already ran, so that a later failure while restoring
				// the clipboard does not turn a button that already has its face into
				// caption-only.
				bool bPicturePasted = false;
				try
				{
					// Get a data interface to the complete system clipboard.
					IDataObject ido = Clipboard.GetDataObject();
					// Create another (empty) data object for storing the current contents
					// (including invisible formats placed by other applications).
					DataObject savedido = new DataObject();
					string[] formats = ido.GetFormats();
					foreach( string format in formats )
					{
						// Skip the enhanced metafile format.
						if( format != "EnhancedMetafile" )
						{
							// Formats that return null data are not carried over into the saved
							// copy.
							object o = ido.GetData( format );
							if( o != null )
								savedido.SetData( format, o );
						}
					}
					// This overwrites the clipboard; the copy saved above is what brings the
					// earlier contents back afterwards.
					Clipboard.SetImage( buttonBitmap );
					// PasteFace runs only if the image really landed on the clipboard.
					if( Clipboard.ContainsImage() == true )
					{
						button.PasteFace();
						bPicturePasted = true;
					}
					// Save all of the preserved formats as the current clipboard contents.
					Clipboard.SetDataObject( savedido, false );
				}
				catch( Exception se )
				{
					// Logged without a message box; caption-only style is applied only if the face
					// was never pasted.
					LogException( se, false );
					if( bPicturePasted == false )
						button.Style = MsoButtonStyle.msoButtonCaption;
				}
			}
		}

		#region Bar Tags

		/// <summary>
		/// Each tag joins myID with a fixed suffix, so instances with different myID values get
		/// distinct tags for the same bar.
		/// </summary>
		internal string AttachToolsTag
		{
			get
			{
				return myID.ToString() + "tools" ;
			}
		}
		internal string AttachStandardTag
		{
			get
			{
				return myID.ToString() + "standard";
			}
		}
		internal string CreateContactStandardTag
		{
			get
			{
				return myID.ToString() + "CCstandard";
			}
		}
		internal string CreateContactToolsTag
		{ 
			get
			{
				return myID.ToString() + "CCTools";
			}
		}
		#endregion
		
		#region Queue Related Methods

		/// <summary>
		/// Path.GetTempFileName creates an empty file in the temp folder and returns its path. Its
		/// name, with the extension replaced by .msg and by .xml, is combined with the queue
		/// folder. The loop takes new temp files until neither queue name exists. For example,
		/// tmpA1.tmp gives tmpA1.msg and tmpA1.xml. The temp path is returned, and AddItemToQueue
		/// writes the XML into it.
		/// </summary>
		private string GetSaveFileNames( ref string messageFileName, ref string packetFileName )
		{
			string QPath = QueuePath;

			bool bBeenAround = false;

			string temp = null;

			while( !bBeenAround )
			{
				temp = Path.GetTempFileName();
				FileInfo fInfo = new FileInfo( temp );

				string extention = fInfo.Extension;


				messageFileName = Path.Combine( QPath, fInfo.Name.Replace( extention, ".msg" ) );
				packetFileName = Path.Combine( QPath, fInfo.Name.Replace( extention, ".xml" ) );

				bool msgExists = File.Exists( messageFileName );
				if( msgExists.Equals( false ) )
					if( File.Exists( packetFileName ).Equals( false ) )
						bBeenAround = true;
			}

			return temp;
		}
			
		/// <summary>
		/// The message is saved to messageFileName first. The packet is then written to the temp
		/// file and moved to packetFileName, so the .xml appears in the queue only when complete. A
		/// failure while saving the message is only logged and the packet is still written; any
		/// later failure deletes both the .msg and the temp file.
		/// </summary>
		protected void AddItemToQueue( MailItem mailItem, OutlookHistoryType historyType, Contact[] attachContacts, bool bHistoryPrivate )
		{
			string packetFileName = null;
			string messageFileName = null;

			string tempFile = GetSaveFileNames( ref messageFileName, ref packetFileName );
			FileInfo finfo = new FileInfo( tempFile );

			try
			{
				// recordtoemailcontacts is true only for OutlookHistoryType.Both.
				bool bRecord = historyType.Equals( OutlookHistoryType.Both ).Equals( true ); 

				IConfigurationService config = ConfigurationService;

				IntPtr idispItemPtr = new IntPtr( 0 );
				try
				{
					if( mailItem != null )
					{
						// Unsent items are saved before their IDispatch pointer is passed to the
						// reader.
						if( mailItem.Sent.Equals (false) )
							mailItem.Save();
						// GetIDispatchForObject adds a reference, which the finally block
						// releases.
						idispItemPtr = Marshal.GetIDispatchForObject( mailItem );
						if( idispItemPtr != IntPtr.Zero )
							MessageReader.SaveMsgToFile( idispItemPtr, messageFileName );
					}
				}
				catch( Exception se )
				{
					LogException( se );
				}
				finally
				{
					// Releases the IDispatch reference taken above, if one was taken.
					if( idispItemPtr != IntPtr.Zero )
						Marshal.Release( idispItemPtr );
				}

				// Writes into the temp file; a null encoding makes XmlTextWriter use UTF-8. Enum
				// values are written as integers and booleans in lower case, for example
				// historyprivateoption="false".
				using( XmlTextWriter xWriter = new XmlTextWriter( finfo.FullName, null ) )
				{
					xWriter.Formatting = Formatting.Indented;
					xWriter.WriteStartDocument( false );
					xWriter.WriteStartElement( "outlookhistory" );
					xWriter.WriteAttributeString( "type", ( ( int ) historyType ).ToString() );
					xWriter.WriteAttributeString( "messagefilelocation", messageFileName );
					xWriter.WriteAttributeString( "formatoptions", ( ( int ) config.FormatOption ).ToString() );
					xWriter.WriteAttributeString( "historyprivateoption", bHistoryPrivate.ToString().ToLower() );
					xWriter.WriteAttributeString( "recordtoemailcontacts", bRecord.ToString().ToLower() );
					
					// The contacts element is written only when at least one contact is given;
					// null or empty leaves it out.
					if( ( attachContacts != null ) && ( attachContacts.Length > 0 ) )
					{
						xWriter.WriteStartElement( "contacts" );
						foreach( Contact c in attachContacts )
						{
							xWriter.WriteStartElement( "contact" );
							xWriter.WriteAttributeString( "id", c.ID.ToString() );
							xWriter.WriteEndElement();
						}
						xWriter.WriteEndElement();
					}
					xWriter.WriteEndElement();
					xWriter.Flush();
				}

				// File.Move throws if packetFileName has appeared since the name check. That
				// exception lands in the catch below, which removes both files.
				File.Move( finfo.FullName, packetFileName );

			}
			catch( Exception se )
			{
				LogException( se );
				if( File.Exists( messageFileName ) )
					File.Delete( messageFileName );
				if( File.Exists( finfo.FullName ) )
					finfo.Delete();
			}
		}

		/// <summary>
		/// Read again from HistoryQueuePath.StaticQueuePath on every access.
		/// </summary>
		private string QueuePath
		{
			get
			{
				string queuePath = HistoryQueuePath.StaticQueuePath;
				return queuePath;
			}
		}
		#endregion

		protected void LogException( Exception se )
		{
			LogException( se, true );
		}

		/// <summary>
		/// The message box and the log entry use se.Message, or the full ToString with stack trace
		/// when the configuration service reports IsDebug. If no logging service is registered,
		/// nothing happens, not even the message box. Failures in the debug lookup or in writing
		/// the log are swallowed.
		/// </summary>
		protected void LogException( Exception se, bool showMessage )
		{
			ILoggingService logger = ( ILoggingService )Services.GetServiceProvider().GetService( typeof( ILoggingService ) );
			if( logger != null )
			{
				IConfigDebug debug = null;
				try
				{
					// The configuration service is cast to IConfigDebug; if the cast fails, the
					// exception is caught and debug stays null.
					debug = ( IConfigDebug )Services.GetServiceProvider().GetService( typeof( IConfigurationService ) ); ;
				}
				catch { }

				string messageToShow = se.Message;

				if( debug != null )
				{
					if( debug.IsDebug.Equals( true ) )
						messageToShow = se.ToString();
				}
				if( showMessage )
					MessageBox.Show( messageToShow, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error );
				try
				{
					logger.LogMessage( new Act.Outlook.Service.Shared.LogInfo( messageToShow, se.Source, System.Diagnostics.EventLogEntryType.Error ) );
				}
				catch { }

			}
		}

		/// <summary>
		/// Resolved from the service provider on every access rather than cached.
		/// </summary>
		protected IConfigurationService ConfigurationService
		{
			get
			{
				return ( IConfigurationService ) Services.GetServiceProvider().GetService( typeof( IConfigurationService ) );; 
			}
		}

		protected IOutlookAddressBookService AddressBookService
		{
			get
			{
				return ( IOutlookAddressBookService )Services.GetServiceProvider().GetService( typeof( IOutlookAddressBookService ) ); ;
			}
		}

		/// <summary>
		/// Warns the user and returns false when the service is missing or has no address books.
		/// </summary>
		protected bool AddressBooksAreConfigured()
		{
			IOutlookAddressBookService abService = AddressBookService;

			if( ( ( abService == null ) ||
				( abService.AddressBooks.Count.Equals( 0 ) ) ) )
			{
				MessageBox.Show( GlobalResource.NoAddresssBooksMessage, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				return false;
			}
			return true;
		}

		//used to get the version of the app...
		internal enum OutlookVersion
		{
			Office9 = 9, //Office 2000
			Office10 = 10, //Office XP
			Office11 = 11,//Office 2003
			Office12 = 12, //Office 2007
			Office13 = 13,
		}
		private static OutlookVersion currVersion;
		/// <summary>
		/// Parses the text before the first dot as an enum name or number; for example, a string
		/// starting "12." gives Office12. Enum.Parse throws for non-numeric text that is not a
		/// member name.
		/// </summary>
		internal static void SetOutlookVersion( string v )
		{
			string[] values = v.Split( ".".ToCharArray() );

			currVersion = ( OutlookVersion )Enum.Parse( currVersion.GetType(), values[0] );
		}

		internal static OutlookVersion CurrentVersion
		{
			get
			{
				return currVersion;
			}
		}

		/// <summary>
		/// Saves an unsent item, then passes IDispatch pointers for the item and its MAPI namespace
		/// to the reader, which fills hStruct. If taking a pointer fails, the exception is
		/// swallowed and that pointer stays zero in msgOOMObject.
		/// </summary>
		protected void CreateACTContact( IntPtr win, _MailItem mi )
		{
			if( mi == null )
				throw new ArgumentNullException();

			HeaderStruct hStruct = new HeaderStruct();
			OOMObjects msgOOMObject = new OOMObjects();
			IntPtr itemPtr = new System.IntPtr( 0 );
			IntPtr nameSpacePtr = new System.IntPtr( 0 );
			if( mi != null && !mi.Sent )
				mi.Save();

			try
			{
				itemPtr = Marshal.GetIDispatchForObject( mi );
				nameSpacePtr = Marshal.GetIDispatchForObject( mi.Application.GetNamespace( "MAPI" ) );
		
			}
			catch( Exception ) { }

			msgOOMObject.pItem = itemPtr;
			msgOOMObject.pNameSpace = nameSpacePtr;

			
			MessageReader.GetHeader( msgOOMObject, hStruct );

			// Only pointers that were taken are released.
			if( itemPtr != IntPtr.Zero )
				Marshal.Release( itemPtr );
			if( nameSpacePtr != IntPtr.Zero )
				Marshal.Release( nameSpacePtr );

			List<AddressStruct> MergedList = new List<AddressStruct>();
			MergedList.AddRange( hStruct.pBCCAddresses );
			MergedList.AddRange( hStruct.pCCAddresses );
			MergedList.AddRange( hStruct.pFromAddress );
			// To addresses are added unless the merged list holds exactly one entry and there is
			// exactly one To address. For example, one sender and one recipient gives only the
			// sender; one sender and two recipients gives all three.
			if( MergedList.Count != 1 || hStruct.pToAddresses.Count != 1 )
				MergedList.AddRange( hStruct.pToAddresses );

			// With no addresses the user is told and nothing is created; a single address goes
			// straight to the new-contact dialog.
			if( MergedList.Count == 0 )
			{
				string sMessage = GlobalResource.NoContactsNotification;
				string sCaption = GlobalResource.ACT;
				MessageBox.Show( sMessage, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				return;
			}

			if( MergedList.Count == 1 )
			{
				DisplayNewContactDialog( win, MergedList[0] );
				return;
			}

			
			// SelectContacts takes a List<object>, so the addresses are copied over one by one.
			List<Object> cList = new List<object>();

			for( int index = 0; index < MergedList.Count; ++index )
				cList.Add( MergedList[ index ] );

			selectContactsForm = new SelectContacts( cList );
			// ExternalWindow wraps the raw handle so that it can serve as the dialog's owner
			// window.
			if( selectContactsForm.ShowDialog( new ExternalWindow( win ) ) == DialogResult.OK )
			{
				IDatabaseInfo db = selectContactsForm.selectActDatabaseControl.SelectedItem;

				List<Object> selectedListOfObjects = selectContactsForm.SelectedItems;

				// Two or more selections go through ProgressControl, whose Dupes and Cancelled
				// results decide what is shown next. One selection opens the single-contact
				// dialog; no selection does nothing.
				if( selectedListOfObjects != null && selectedListOfObjects.Count > 1 )
				{
					try
					{
						ProgressControl pc = null;
						pc = new ProgressControl( selectedListOfObjects, selectContactsForm.FrameworkHelper.Framework );
						pc.Run();
						if( pc != null && pc.Dupes != null && pc.Dupes.Count > 0 )
						{
							// A duplicates form is created only when the field holds none, and it
							// is disposed and cleared right after Display returns.
							if( dupesForm == null )
							{
								dupesForm = new DupesControl();
								dupesForm.Display( win, pc.Dupes );
								dupesForm.Dispose();
								dupesForm = null;
							}
						}
						else if( pc != null && pc.Cancelled == false )
							DisplayAnnoyingConfirmation( selectContactsForm.FrameworkHelper.Framework );
					}
					catch( Exception se )
					{
						LogException( se );
					}
				}
				else if( selectedListOfObjects != null && selectedListOfObjects.Count == 1 )
				{
					DisplayNewContactDialog( win, selectedListOfObjects[ 0 ] as AddressStruct );
				}
			}
			// The selection form is disposed whether or not the user confirmed.
			selectContactsForm.Dispose();
			selectContactsForm = null;
		}

		private SelectContacts selectContactsForm;

		/// <summary>
		/// After an OK result, duplicates reported by the form open the duplicates control;
		/// otherwise the saved-contact confirmation may be shown.
		/// </summary>
		private void DisplayNewContactDialog( IntPtr winHandle, AddressStruct address )
		{
			if( newContactForm == null )
			{
				newContactForm = new NewContact();

				try
				{
					newContactForm.Display( winHandle, address );
					if( newContactForm.DialogResult == DialogResult.OK )
					{
						if( newContactForm.dupesList != null && newContactForm.dupesList.Count > 0 && dupesForm == null )
						{
							dupesForm = new DupesControl();
							dupesForm.Display( winHandle, newContactForm.dupesList );
							dupesForm.Dispose();
							dupesForm = null;
						}
						else
							DisplayAnnoyingConfirmation( newContactForm.m_framework );
					}
				}
				catch( Exception se )
				{
					LogException( se );
				}
			}
			newContactForm.Cleanup();
			newContactForm.Dispose();
			newContactForm = null;
		}

		private DupesControl dupesForm;
		private NewContact newContactForm;

		/// <summary>
		/// Shown only while the stored preference allows it. Ticking the check box writes false
		/// back and saves the preferences, so the message stays hidden from then on.
		/// </summary>
		private void DisplayAnnoyingConfirmation( ActFramework framework )
		{
			string msg = GlobalResource.SavedNotification;
			string caption = GlobalResource.ACT;
			string checkMsg = GlobalResource.DoNotShow;
			if( ShowConfirmMessage )
			{
				ExtendedMessageBox confirm = new ExtendedMessageBox();
				confirm.Message = msg;
				confirm.Caption = caption;
				confirm.CheckText = checkMsg;
				confirm.MessageBoxButtons = MessageBoxButtons.OK;
				confirm.MessageBoxDefaultButton = MessageBoxDefaultButton.Button1;
				confirm.MessageBoxIcon = MessageBoxIcon.Information;
				confirm.ShowDialog();
				ShowConfirmMessage = !confirm.Checked;
			}
		}

		private ApplicationStorage storage;

		/// <summary>
		/// Created on first access and reused by this instance.
		/// </summary>
		protected ApplicationStorage AppPreferences
		{
			get
			{
				if( storage == null )
					storage = new ApplicationStorage();
				return storage;
			}
		}
		
		/// <summary>
		/// Every set saves the preferences at once.
		/// </summary>
		private bool ShowConfirmMessage
		{
			get
			{
				return AppPreferences.ShowContactCreatedMessage;
			}
			set
			{
				AppPreferences.ShowContactCreatedMessage = value;
				AppPreferences.Save();
			}
		}

		/// <summary>
		/// Loops until logon succeeds. On InvalidLogonException the user is asked whether to
		/// correct it; the address book setup then reopens and the loop retries with the newly read
		/// configured database. Choosing No, or ending up with no address books, returns null, as
		/// does any other logon failure. After logon, the AttachContacts dialog returns the chosen
		/// contacts, or null if it was not confirmed.
		/// </summary>
		protected Contact[] GetAttachContacts( IWin32Window parentWindow, string[] sSenderNames )
		{
			bool bConnected = false;
			ActFramework framework = new ActFramework();
			framework.WriteOutPrefs = false;
			IDatabaseInfo config;
			while( !bConnected )
			{
				config = ConfigurationService.Database;
				try
				{
					GetAttachContactsLogonFramework( parentWindow, framework, config );
					bConnected = true;
				}
				catch( InvalidLogonException )
				{
					if( DialogResult.No == MessageBox.Show( parentWindow, GlobalResource.InvalidLogonCorrectPrompt, GlobalResource.ACT, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 ) )
						return null;
					OutlookAddressBook.ConfigureAddressBooks( parentWindow, false );
					if( AddressBookService.AddressBooks == null || AddressBookService.AddressBooks.Count.Equals( 0 ) )
						return null;
				}
				catch( Exception )
				{
					return null;
				}
			}
			AttachContacts ac = new AttachContacts( framework, sSenderNames );
			if( ac.ShowDialog() == DialogResult.OK )
			{
				return ac.Contacts;
			}
			return null;
		}

		/// <summary>
		/// A null database info is thrown as PADObjectException before the try, so the PADObject
		/// message box is skipped. Each known logon failure shows its own message and is rethrown
		/// so that GetAttachContacts can decide whether to retry. InvalidLogonException is rethrown
		/// without a message, and unknown exceptions are logged first.
		/// </summary>
		private void GetAttachContactsLogonFramework( IWin32Window parentWindow, ActFramework framework, IDatabaseInfo dbi )
		{
			FrameworkHelper fh = new FrameworkHelper( framework );
			if( dbi == null )
				throw new PADObjectException( string.Empty );
			try
			{
				fh.LogOn( dbi.UserName, dbi.Password, dbi.Host, dbi.Database );
			}
			catch( PendingLockDatabaseException ple )
			{
				MessageBox.Show( parentWindow, GlobalResource.LockedDatabase, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error );
				throw ple;
			}
			catch( LockedDatabaseException le )
			{
				MessageBox.Show( parentWindow, GlobalResource.LockedDatabase, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error );
				throw le;
			}
			catch( PADObjectException pe )
			{
				MessageBox.Show( parentWindow, GlobalResource.PADObject, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error );
				throw pe;
			}
			catch( InvalidLogonException ile )
			{
				throw ile;
			}
			catch( SchemaVersionMismatchException sme )
			{
				MessageBox.Show( parentWindow, GlobalResource.SchemaVersionMismatch, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error );
				throw sme;
			}
			catch( PermissionDeniedException pde )
			{
				MessageBox.Show( parentWindow, GlobalResource.PermissionDenied, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error );
				throw pde;
			}
			catch( Exception e )
			{
				LogException( e );
				throw e;
			}
		}
		/// <summary>
		/// Derives from AxHost only to reach its protected static GetIPictureDispFromPicture; the
		/// private constructor prevents instances.
		/// </summary>
		private sealed class ConvertImage : System.Windows.Forms.AxHost
		{
			private ConvertImage() : base( null ) { }

			public static stdole.IPictureDisp Convert( System.Drawing.Image image )
			{
				return ( stdole.IPictureDisp ) System.Windows.Forms.AxHost.GetIPictureDispFromPicture( image );
			}
		}
	}
}
