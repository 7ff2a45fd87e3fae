/*
 * Declares the event interface through which the control raises mouse-down and mouse-up
 * notifications. DispIds -605 and -607 are the standard OLE stock-event identifiers for MouseDown
 * and MouseUp, and x and y arrive as pixel positions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DWGVIEWXLib {
	[Guid ("EAB13621-B16C-4C9F-89CD-451A4B65A28B"), InterfaceType (ComInterfaceType.InterfaceIsIDispatch), TypeLibType (TypeLibTypeFlags.FDispatchable), ComImport]
	public interface _DDwgViewXEvents {
		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (-605)]
		void MouseDown (short Button, short Shift, [ComAliasName ("stdole.OLE_XPOS_PIXELS")] int x, [ComAliasName ("stdole.OLE_YPOS_PIXELS")] int y);

		[DispId (-607), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void MouseUp (short Button, short Shift, [ComAliasName ("stdole.OLE_XPOS_PIXELS")] int x, [ComAliasName ("stdole.OLE_YPOS_PIXELS")] int y);
	}
}
