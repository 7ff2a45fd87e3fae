/*
 * Exposes the control's MouseDown and MouseUp as .NET events, which _DDwgViewXEvents_EventProvider
 * connects to the COM source interface _DDwgViewXEvents.
 */
using System.Runtime.InteropServices;

namespace DWGVIEWXLib {
	[ComEventInterface (typeof (_DDwgViewXEvents), typeof (_DDwgViewXEvents_EventProvider)), ComVisible (false), TypeLibType (TypeLibTypeFlags.FHidden)]
	public interface _DDwgViewXEvents_Event {
		event _DDwgViewXEvents_MouseDownEventHandler MouseDown;

		event _DDwgViewXEvents_MouseUpEventHandler MouseUp;
	}
}
