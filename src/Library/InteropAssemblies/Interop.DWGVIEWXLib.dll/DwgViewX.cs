/*
 * COM interface; thanks to CoClass, new DwgViewX() creates a DwgViewXClass.
 */
using System.Runtime.InteropServices;

namespace DWGVIEWXLib {
	[Guid ("449C447A-59ED-464F-B9B6-CE4F3CC42E11"), CoClass (typeof (DwgViewXClass)), ComImport]
	public interface DwgViewX : _DDwgViewX, _DDwgViewXEvents_Event {
	}
}
