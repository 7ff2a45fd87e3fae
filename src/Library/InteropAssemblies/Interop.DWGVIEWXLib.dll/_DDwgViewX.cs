/*
 * Declares the managed view of a COM dispatch interface for a drawing-viewer control, covering
 * file loading, zooming and panning, printing, markup, block values and entity selection. Because
 * the interface is IDispatch-based, each call is made late-bound through the control's dispatch
 * mechanism by its DispId, not by its position in the declaration. The DispId values are therefore
 * what must match the control's type library. ComImport with InternalCall means the runtime
 * supplies every body, and managed code only holds an interface reference.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DWGVIEWXLib {
	/// <summary>
	/// The Guid is the interface identifier the runtime uses when querying the COM object; FHidden
	/// marks the interface as hidden in the type library, but its members remain callable.
	/// </summary>
	[Guid ("449C447A-59ED-464F-B9B6-CE4F3CC42E11"), InterfaceType (ComInterfaceType.InterfaceIsIDispatch), TypeLibType (TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable), ComImport]
	public interface _DDwgViewX {
		/// <summary>
		/// The file name is marshaled as a COM BSTR string, and nothing is returned to the caller.
		/// </summary>
		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (26)]
		void SetDwgFile ([MarshalAs (UnmanagedType.BStr)] string szFileName);

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (27)]
		void ZoomAll ();

		[DispId (28), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void ZoomIn ();

		[DispId (29), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void ZoomOut ();

		/// <summary>
		/// Offsets are 16-bit shorts, so each must lie in -32768..32767; an int offset such as
		/// 40000 needs an explicit cast and would wrap to -25536.
		/// </summary>
		[DispId (30), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Pan (short nXoffset, short nYoffset);

		[DispId (31), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void ZoomWindow (short nXLeft, short nYTop, short nXRight, short nYBottom);

		[DispId (32), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void ZoomRectByMouse ();

		[DispId (33), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void PanByMouse ();

		[DispId (34), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Print ();

		/// <summary>
		/// The angle is a single-precision float, so a double angle needs a cast and keeps only
		/// about seven significant digits.
		/// </summary>
		[DispId (35), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Rotate (float dAngle);

		[DispId (36), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Layer ();

		/// <summary>
		/// The returned BSTR is converted to a managed string.
		/// </summary>
		[DispId (37), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.BStr)]
		string GetLastError ();

		[DispId (38), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void PrintA ();

		/// <summary>
		/// The corners use the same 16-bit short range as the other short coordinate parameters.
		/// </summary>
		[DispId (39), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void SetPrintArea (short nFromX, short nFromY, short nToX, short nToY);

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (40)]
		void SetAllPenWidth (double dPenWidth);

		/// <summary>
		/// The colour index is a short, while the width is a double, the same type SetAllPenWidth
		/// takes.
		/// </summary>
		[DispId (41), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void SetPenWidth (short nColorIndex, double dPenWidth);

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (42)]
		void ZoomWinDrawingUnit (double dLTx, double dLTy, double dLTz, double dRBx, double dRBy, double dRBz);

		[DispId (43), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void LoadMarkupFile ([MarshalAs (UnmanagedType.BStr)] string szMarkupFile);

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (44)]
		void SaveMarkupFile ([MarshalAs (UnmanagedType.BStr)] string szMarkupFile);

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (45)]
		void Measure ();

		[DispId (46), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Area ();

		[DispId (47), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void MarkerRedLine ();

		[DispId (48), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void MarkerText ();

		[DispId (49), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void MarkerRect ();

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (50)]
		void MarkerCircleRect ();

		[DispId (51), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void MarkerEllipse ();

		[DispId (52), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void MarkerCound ();

		[DispId (53), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void DelAllMarkup ();

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (54)]
		void AddFontPath ([MarshalAs (UnmanagedType.BStr)] string strFontPath);

		[DispId (55), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		short ExtractBlockAttByWindow ();

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (56)]
		void SetCurBlockIndex (short nBlockIndex);

		/// <summary>
		/// Both string parameters are by-reference BSTRs, so the control can replace them; the
		/// caller passes assignable variables and reads tag and value after the call, alongside the
		/// short result.
		/// </summary>
		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (57)]
		short GetCurBlockDataValuebyIndex (short nValueIndex, [MarshalAs (UnmanagedType.BStr)] ref string szTag, [MarshalAs (UnmanagedType.BStr)] ref string szValue);

		/// <summary>
		/// This getter and the setter below share DispId 68 and carry SpecialName, forming the get
		/// and put accessors of one indexed COM property; nIndex selects the entry, and in the
		/// setter p1 is the value written.
		/// </summary>
		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), SpecialName, DispId (68)]
		[return: MarshalAs (UnmanagedType.BStr)]
		string get_CurBlkValueByIndex (short nIndex);

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (68), SpecialName]
		void set_CurBlkValueByIndex (short nIndex, [MarshalAs (UnmanagedType.BStr)] string p1);

		/// <summary>
		/// The flag is a short rather than a bool, so callers pass a numeric value.
		/// </summary>
		[DispId (58), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void SetTrueTextFill (short bFillText);

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (59)]
		void SelectEntityBegin ();

		[DispId (60), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void ClearSelectEnitities ();

		/// <summary>
		/// Returns the handle as a string, the same type AppendSelectedEnt accepts.
		/// </summary>
		[DispId (61), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.BStr)]
		string GetHandleByIndex (short nIndex);

		[DispId (62), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void SelectEntityEnd ();

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (63)]
		void SelectEntityBegin2 ();

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (64)]
		void SelectEntityEnd2 ();

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (65)]
		void ZoombyEnt ();

		[DispId (66), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		short AppendSelectedEnt ([MarshalAs (UnmanagedType.BStr)] string EntHandle);

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (69)]
		short SetViewArea (double dFirX, double dFirY, double dFirZ, double dSecX, double dSecY, double dSecZ);

		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (70)]
		void SetRegCode ([MarshalAs (UnmanagedType.BStr)] string szRegCode);

		/// <summary>
		/// pBuffer is passed by reference as a single byte, with the size given separately as an
		/// int.
		/// </summary>
		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (71)]
		short ReadFileBuffer (ref byte pBuffer, int nFileSize);

		/// <summary>
		/// UnmanagedType.Struct on an object parameter marshals it as a COM VARIANT; for example,
		/// an int[] becomes a SAFEARRAY of 4-byte integers.
		/// </summary>
		[MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId (72)]
		short InputArray ([MarshalAs (UnmanagedType.Struct)] object vData);

		/// <summary>
		/// DispId -552 is the standard OLE identifier that containers use for a control's About
		/// dialog.
		/// </summary>
		[DispId (-552), MethodImpl (MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void AboutBox ();
	}
}
