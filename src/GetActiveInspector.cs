/*
 * Declares the COM IOleWindow interface so that an Outlook inspector can be cast to it and asked
 * for its window handle. Also declares a delegate type that supplies an Inspector on demand.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace DalviDor {
	// **************************************************************************************************************
	// ************************************************* IOleWindow Interface ***************************************
	// http://msdn.microsoft.com/library/en-us/winui/winui/windowsuserinterface/windowing/windows/windowreference/windowinterfaces/iolewindow/iolewindow.asp
	[ComVisible(true), ComImport,
	Guid("00000114-0000-0000-C000-000000000046"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleWindow {
		// Returns the HWND of the outlook Inspector
		IntPtr GetWindow();
		/// <summary>
		/// Members of an IUnknown-based ComImport interface are bound by their position in the
		/// vtable, so this must stay after GetWindow.
		/// </summary>
		void ContextSensitiveHelp(bool fEnterMode);
	}
	// ****************************************** End IOleWindow Interface ******************************************
	// ***************************************************************************************************************

	public delegate Inspector GetActiveInspector();
}
