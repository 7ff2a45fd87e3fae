/*
 * Wraps a COM drawing-viewer control for .NET and carries its mouse events to .NET handlers.
 * DwgViewXClass forwards each method to the control through its dispatch id. The event provider
 * and sink helper move MouseDown and MouseUp from the control's connection point to managed
 * delegates. Each handler added gets its own sink, advised on a connection point that is looked up
 * the first time a handler is added. Removing the last handler, or disposing the provider,
 * unadvises the sinks and releases that connection point, so the next subscription looks it up
 * again.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DWGVIEWXLib
{
	/// <summary>
	/// Creatable COM control class whose members have no managed bodies, so every call goes to the
	/// control. ComSourceInterfaces names _DDwgViewXEvents as its event source, which is how the
	/// MouseDown and MouseUp events below get their sinks.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
	[Guid("AC53EFE4-94A7-47E6-BBFC-E9B9CF322299")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces("DWGVIEWXLib._DDwgViewXEvents\0\0")]
	[ComImport]
	public class DwgViewXClass : _DDwgViewX, DwgViewX, _DDwgViewXEvents_Event
	{
		/// <summary>
		/// The file name is passed as a BSTR, so the control receives its own COM string rather
		/// than a pointer into managed memory.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(26)]
		public virtual extern void SetDwgFile([MarshalAs(UnmanagedType.BStr)] string szFileName);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(27)]
		public virtual extern void ZoomAll();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(28)]
		public virtual extern void ZoomIn();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(29)]
		public virtual extern void ZoomOut();

		/// <summary>
		/// Short parameters limit each offset to -32768..32767, so an int offset has to be narrowed
		/// by the caller before the call.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(30)]
		public virtual extern void Pan(short nXoffset, short nYoffset);

		/// <summary>
		/// The corners are 16-bit shorts here, while ZoomWinDrawingUnit and SetViewArea take double
		/// coordinates with a z value.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(31)]
		public virtual extern void ZoomWindow(short nXLeft, short nYTop, short nXRight, short nYBottom);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(32)]
		public virtual extern void ZoomRectByMouse();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(33)]
		public virtual extern void PanByMouse();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(34)]
		public virtual extern void Print();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(35)]
		public virtual extern void Rotate(float dAngle);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(36)]
		public virtual extern void Layer();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(37)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetLastError();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(38)]
		public virtual extern void PrintA();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(39)]
		public virtual extern void SetPrintArea(short nFromX, short nFromY, short nToX, short nToY);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(40)]
		public virtual extern void SetAllPenWidth(double dPenWidth);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(41)]
		public virtual extern void SetPenWidth(short nColorIndex, double dPenWidth);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(42)]
		public virtual extern void ZoomWinDrawingUnit(double dLTx, double dLTy, double dLTz, double dRBx, double dRBy, double dRBz);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(43)]
		public virtual extern void LoadMarkupFile([MarshalAs(UnmanagedType.BStr)] string szMarkupFile);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(44)]
		public virtual extern void SaveMarkupFile([MarshalAs(UnmanagedType.BStr)] string szMarkupFile);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(45)]
		public virtual extern void Measure();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(46)]
		public virtual extern void Area();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(47)]
		public virtual extern void MarkerRedLine();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(48)]
		public virtual extern void MarkerText();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(49)]
		public virtual extern void MarkerRect();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(50)]
		public virtual extern void MarkerCircleRect();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(51)]
		public virtual extern void MarkerEllipse();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(52)]
		public virtual extern void MarkerCound();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(53)]
		public virtual extern void DelAllMarkup();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(54)]
		public virtual extern void AddFontPath([MarshalAs(UnmanagedType.BStr)] string strFontPath);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(55)]
		public virtual extern short ExtractBlockAttByWindow();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(56)]
		public virtual extern void SetCurBlockIndex(short nBlockIndex);

		/// <summary>
		/// szTag and szValue are BSTR by-ref parameters, so the control can replace both strings
		/// and the caller sees the new values after the call.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(57)]
		public virtual extern short GetCurBlockDataValuebyIndex(short nValueIndex, [MarshalAs(UnmanagedType.BStr)] ref string szTag, [MarshalAs(UnmanagedType.BStr)] ref string szValue);

		/// <summary>
		/// This method and set_CurBlkValueByIndex share DispId 68, making them the get and set
		/// halves of one indexed property.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(68)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string get_CurBlkValueByIndex(short nIndex);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(68)]
		public virtual extern void set_CurBlkValueByIndex(short nIndex, [MarshalAs(UnmanagedType.BStr)] string p1);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(58)]
		public virtual extern void SetTrueTextFill(short bFillText);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(59)]
		public virtual extern void SelectEntityBegin();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(60)]
		public virtual extern void ClearSelectEnitities();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(61)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetHandleByIndex(short nIndex);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(62)]
		public virtual extern void SelectEntityEnd();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(63)]
		public virtual extern void SelectEntityBegin2();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(64)]
		public virtual extern void SelectEntityEnd2();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(65)]
		public virtual extern void ZoombyEnt();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(66)]
		public virtual extern short AppendSelectedEnt([MarshalAs(UnmanagedType.BStr)] string EntHandle);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(69)]
		public virtual extern short SetViewArea(double dFirX, double dFirY, double dFirZ, double dSecX, double dSecY, double dSecZ);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(70)]
		public virtual extern void SetRegCode([MarshalAs(UnmanagedType.BStr)] string szRegCode);

		/// <summary>
		/// The control receives the address of pBuffer, so passing the first element of a byte
		/// array exposes that array; nFileSize tells the control how many bytes to read.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(71)]
		public virtual extern short ReadFileBuffer(ref byte pBuffer, int nFileSize);

		/// <summary>
		/// UnmanagedType.Struct marshals the object as a VARIANT, so arrays and other values cross
		/// as one variant argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(72)]
		public virtual extern short InputArray([MarshalAs(UnmanagedType.Struct)] object vData);

		/// <summary>
		/// -552 is the standard COM dispatch id for showing a control's about box.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(-552)]
		public virtual extern void AboutBox();

		/// <summary>
		/// Adding or removing a handler goes through the event provider's add and remove logic.
		/// </summary>
		public virtual extern event _DDwgViewXEvents_MouseDownEventHandler MouseDown;

		public virtual extern event _DDwgViewXEvents_MouseUpEventHandler MouseUp;
	}
	/// <summary>
	/// Connects .NET handlers to the control's _DDwgViewXEvents connection point. It keeps one sink
	/// helper per added handler, and all of its state is changed only under lock(this).
	/// </summary>
	internal sealed class _DDwgViewXEvents_EventProvider : _DDwgViewXEvents_Event, IDisposable
	{
		/// <summary>
		/// Set once by the constructor; Advise uses it to find the connection point again after
		/// ReleaseConnectionPoint clears it.
		/// </summary>
		private IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// Sink helpers that are advised now. It is null until the first Advise and again after the
		/// connection point is released, which Unadvise treats as nothing to remove.
		/// </summary>
		private ArrayList m_aEventSinkHelpers;

		private IConnectionPoint m_ConnectionPoint;

		public event _DDwgViewXEvents_MouseDownEventHandler MouseDown
		{
			add
			{
				// Each add advises a new sink that holds only this delegate, so adding the same
				// handler twice gives two sinks and two calls per event.
				Advise((_DDwgViewXEvents_SinkHelper sinkHelper) => sinkHelper.m_MouseDownDelegate = value);
			}
			remove
			{
				// Finds the first sink whose MouseDown delegate equals value; sinks that only
				// carry a MouseUp delegate return null here and are skipped.
				Unadvise((_DDwgViewXEvents_SinkHelper sinkHelper) => sinkHelper.m_MouseDownDelegate, value);
			}
		}

		public event _DDwgViewXEvents_MouseUpEventHandler MouseUp
		{
			add
			{
				Advise((_DDwgViewXEvents_SinkHelper sinkHelper) => sinkHelper.m_MouseUpDelegate = value);
			}
			remove
			{
				Unadvise((_DDwgViewXEvents_SinkHelper sinkHelper) => sinkHelper.m_MouseUpDelegate, value);
			}
		}

		/// <summary>
		/// Advises the sink before storing the delegate and listing the sink. If Advise throws, the
		/// sink is not added to the list, so it is never unadvised later.
		/// </summary>
		private void Advise(Action<_DDwgViewXEvents_SinkHelper> setDelegate)
		{
			lock (this)
			{
				// The lookup happens only when there is no connection point, either on first use
				// or after the last sink was removed.
				if (m_ConnectionPoint == null)
				{
					Guid riid = typeof(_DDwgViewXEvents).GUID;
					m_ConnectionPointContainer.FindConnectionPoint(ref riid, out m_ConnectionPoint);
					m_aEventSinkHelpers = new ArrayList();
				}
				_DDwgViewXEvents_SinkHelper sinkHelper = new _DDwgViewXEvents_SinkHelper();
				// The cookie written here is the only key Unadvise and Dispose have to detach this
				// sink.
				m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
				setDelegate(sinkHelper);
				m_aEventSinkHelpers.Add(sinkHelper);
			}
		}

		/// <summary>
		/// Removes at most one sink per call, the first whose delegate equals handler; a handler
		/// added twice needs two removals.
		/// </summary>
		private void Unadvise(Func<_DDwgViewXEvents_SinkHelper, Delegate> getDelegate, Delegate handler)
		{
			lock (this)
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				foreach (_DDwgViewXEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
				{
					Delegate sinkDelegate = getDelegate(sinkHelper);
					if (sinkDelegate != null && sinkDelegate.Equals(handler))
					{
						// Changing the ArrayList breaks its enumerator, so the method returns
						// right after this match instead of going on with the loop.
						m_aEventSinkHelpers.Remove(sinkHelper);
						m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
						// After the last sink goes, the connection point is released; without this
						// the provider would keep the COM reference while no handler needs it.
						if (m_aEventSinkHelpers.Count == 0)
						{
							ReleaseConnectionPoint();
						}
						return;
					}
				}
			}
		}

		/// <summary>
		/// Clearing both fields puts the provider back in its start state, so the next Advise looks
		/// up the connection point again and creates a new list.
		/// </summary>
		private void ReleaseConnectionPoint()
		{
			Marshal.ReleaseComObject(m_ConnectionPoint);
			m_ConnectionPoint = null;
			m_aEventSinkHelpers = null;
		}

		/// <summary>
		/// The cast throws InvalidCastException if the object does not implement
		/// IConnectionPointContainer.
		/// </summary>
		public _DDwgViewXEvents_EventProvider(object connectionPointContainer)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer)connectionPointContainer;
		}

		/// <summary>
		/// The finalizer runs the same cleanup as Dispose for sinks that were never removed.
		/// </summary>
		~_DDwgViewXEvents_EventProvider()
		{
			Dispose();
		}

		public void Dispose()
		{
			lock (this)
			{
				// With no connection point there are no advised sinks, so nothing is unadvised and
				// nothing is released.
				if (m_ConnectionPoint != null)
				{
					foreach (_DDwgViewXEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
					{
						m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
					}
					ReleaseConnectionPoint();
				}
			}
			// Called outside the lock, so the finalizer is skipped even when Dispose found nothing
			// to release.
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// The COM-visible sink that the control calls back on. Each instance serves one subscription,
	/// so at most one of its two delegates is set.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _DDwgViewXEvents_SinkHelper : _DDwgViewXEvents
	{
		public _DDwgViewXEvents_MouseDownEventHandler m_MouseDownDelegate;

		public _DDwgViewXEvents_MouseUpEventHandler m_MouseUpDelegate;

		/// <summary>
		/// Connection point cookie from Advise; it stays 0 until Advise returns.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// The null check lets a sink made for MouseUp ignore MouseDown calls, because its
		/// MouseDown delegate is never set.
		/// </summary>
		public void MouseDown(short Button, short Shift, int x, int y)
		{
			if (m_MouseDownDelegate != null)
			{
				m_MouseDownDelegate(Button, Shift, x, y);
			}
		}

		public void MouseUp(short Button, short Shift, int x, int y)
		{
			if (m_MouseUpDelegate != null)
			{
				m_MouseUpDelegate(Button, Shift, x, y);
			}
		}

		/// <summary>
		/// Internal, so sinks are created only inside this assembly, as the provider does in
		/// Advise.
		/// </summary>
		internal _DDwgViewXEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_MouseDownDelegate = null;
			m_MouseUpDelegate = null;
		}
	}
}
