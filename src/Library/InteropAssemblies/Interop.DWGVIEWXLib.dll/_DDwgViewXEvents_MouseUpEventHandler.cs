/*
 * Managed handler type matching the MouseUp event's signature; ComVisible(false) hides it from
 * COM.
 */
using System.Runtime.InteropServices;

namespace DWGVIEWXLib {
	[ComVisible(false)]
	public delegate void _DDwgViewXEvents_MouseUpEventHandler (short Button, short Shift, [ComAliasName ("stdole.OLE_XPOS_PIXELS")] int x, [ComAliasName ("stdole.OLE_YPOS_PIXELS")] int y);
}
