/*
 * Removes the add-in's toolbar and its attach and create-contact buttons from the Word command
 * bars of a Word-edited Outlook item. DeleteCommandBarObjects decrements a static count shared by
 * all instances and calls DeleteItemsFromWord only at zero, then always cleans up buttons.
 * DeleteItemsFromWord reaches Word through the inspector's WordEditor, deletes the toolbar by name
 * and strips buttons from the Standard and Tools bars, finding each button by tag or else by
 * caption.
 */
using System;
using System.Windows.Forms;
using Act.Shared.Win32;
using Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace DalviDor {
	internal class WordCommandBarHandler : CommandBarsHandler, IDisposable {
		// need for error handling of the 'outlook is not responding' error
		private bool suppressError = false;
		private string testString = "This is a test";
		/// <summary>
		/// Shared by every instance; deletion runs only when a decrement lands exactly on zero, so
		/// a value of 1 becomes 0 and deletes, while 2 becomes 1 and does not.
		/// </summary>
		private static int openWordXmailItems = 0;
		private string ACTWordEmailTemplate { 
			get {
				string path = Registry.ActInstallPath;
				if(path.EndsWith("\\"))
					path = path.Substring(0, path.Length-1);

				return string.Format(GlobalResource.ACTWORDTEMPLATE, path);
			}
		}

		// autodelete for word is NEVER desirable 
		protected override bool DeleteACTToolbarIfFound {
			get {
				return false;
			}
		}

		internal WordCommandBarHandler(_CommandBarButtonEvents_ClickEventHandler createContactsHandler, _CommandBarButtonEvents_ClickEventHandler attachToActHandler, int handlerId):
			base(createContactsHandler, attachToActHandler,handlerId) {
		}

		private void DeleteItemsFromWord(InspectorClass myInspector) {
			CommandBars bars = null;
			Word.Document wordDoc = null;
			Word.Application wordApp = null;
			try {

				wordDoc = myInspector.WordEditor as Word.Document;
				// If WordEditor is not a Word document, wordDoc is null here and the exception is
				// logged by the catch below; finally still runs.
				wordApp = wordDoc.Application;
				bars = wordApp.CommandBars;
				foreach(CommandBar bar in bars) {
					if(bar!= null) {
						if(bar.Name == TOOLBAR_NAME)
							bar.Delete();
						Marshal.ReleaseComObject((object)bar);
					}
				}

				CommandBar outlookStandard = GetBarFromCommandBars(bars, "Standard");
				if(outlookStandard != null) {
					DeleteControlOnBar(outlookStandard, GlobalResource.AttachToActString, AttachStandardTag);
					DeleteControlOnBar(outlookStandard, GlobalResource.ButtonCaption, CreateContactStandardTag);
					ReleaseComObject(outlookStandard);
					outlookStandard = null;
				}

				CommandBar outlookTools = GetBarFromCommandBars(bars, "Tools");
				if(outlookTools != null) {
					DeleteControlOnBar(outlookTools, GlobalResource.AttachToActString, AttachToolsTag);
					DeleteControlOnBar(outlookTools, GlobalResource.ButtonCaption, CreateContactToolsTag);				
					ReleaseComObject(outlookTools);
					outlookTools = null;
				}
			}
			catch(System.Exception ex) {
				LogException(ex, false);
			}
			finally {
				ReleaseComObject(bars);
				bars = null;
				ReleaseComObject(wordDoc);
				wordDoc = null;
				ReleaseComObject(wordApp);
				wordApp = null;
			}
		}

		private void DeleteControlOnBar(CommandBar bar, string caption, string tag) {
			// This lookup sits outside the try, so a failure here propagates to the caller.
			CommandBarButton button = (CommandBarButton)bar.FindControl(MsoControlType.msoControlButton, missingValue, tag, missingValue, missingValue);

			try {
				// if the control is not found by tag, search by caption
				if(button == null) {
					// Controls is indexed from 1 to Count, and the count is read once before the
					// loop.
					for(int ctrlID = bar.Controls.Count, counter = 1; counter <= ctrlID; counter++) {
						CommandBarControl ctrl = bar.Controls[counter];
						if(ctrl.Caption.Equals(caption)) {
							button = ctrl as CommandBarButton;
							if(button != null)
								break;
						}//ENDIF
						// Non-matching controls are released here, and so is a control whose
						// caption matches but is not a button, letting the search continue.
						ReleaseComObject(ctrl);
						ctrl = null;
					}//ENDFOR
				}

				if(button != null)
					button.Delete(false);
			}
			catch {}
		}

		internal override void DeleteCommandBarObjects(InspectorClass myInspector) {
			//Decrement the open code 
			openWordXmailItems--;
			if(openWordXmailItems == 0)
				DeleteItemsFromWord(myInspector);
			CleanupCommandBarButtons();
		}
		// determines if the document is being closed, for error handling
		private void wordApp_DocumentBeforeClose(Microsoft.Office.Interop.Word.Document Doc, ref bool Cancel) {
			lock(testString) {
				suppressError = true;
			}
		}
	
		// Added resource release code, very important !
		void IDisposable.Dispose() {
			Dispose();
		}
	}
}
