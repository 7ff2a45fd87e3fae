/*
 * Runs xUnit facts against DwgViewX. Several call a method and compare Last() with the expected
 * call text. Others check returned values for errors, block attributes and entity selection. The
 * final fact builds the event provider by hand, attaches mouse handlers and fires them through
 * Click.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using DWGVIEWXLib;
using Xunit;

namespace DWGVIEWXLib.Tests
{
	// One class: the stand-in control in stubs/ keeps its last call globally.
	public class DwgViewXTests
	{
		/// <summary>
		/// Returns a pointer to ANSI text naming the control's most recent call with its arguments,
		/// for example Pan(10, -5).
		/// </summary>
		[DllImport("ole32.dll")]
		private static extern IntPtr LastCall();

		/// <summary>
		/// Raises MouseDown and then MouseUp with these arguments; the event test's expected order
		/// depends on this.
		/// </summary>
		[DllImport("ole32.dll")]
		private static extern void Click(short button, short shift, int x, int y);

		/// <summary>
		/// Copies the native text into a managed string so that Assert.Equal can compare it.
		/// </summary>
		private static string Last()
		{
			return Marshal.PtrToStringAnsi(LastCall());
		}

		[Fact]
		public void OpensADrawingAndNamesAMissingOne()
		{
			DwgViewX viewer = new DwgViewX();
			string drawing = Path.GetTempFileName();
			viewer.SetDwgFile(drawing);
			Assert.Equal("SetDwgFile(\"" + drawing + "\")", Last());
			// An existing file leaves the error empty. For a missing file, the test only requires
			// the path to appear in the message, not any exact wording.
			Assert.Equal("", viewer.GetLastError());
			string missing = drawing + ".missing";
			viewer.SetDwgFile(missing);
			Assert.Contains(missing, viewer.GetLastError());
			File.Delete(drawing);
		}

		[Fact]
		public void ZoomsPansAndRotatesTheView()
		{
			DwgViewX viewer = new DwgViewX();
			viewer.ZoomIn();
			Assert.Equal("ZoomIn()", Last());
			viewer.Pan(10, -5);
			Assert.Equal("Pan(10, -5)", Last());
			viewer.ZoomWindow(1, 2, 300, 400);
			Assert.Equal("ZoomWindow(1, 2, 300, 400)", Last());
			// The float 45.5f shows up as "45.5" in the recorded call text.
			viewer.Rotate(45.5f);
			Assert.Equal("Rotate(45.5)", Last());
		}

		[Fact]
		public void PrintsAnArea()
		{
			DwgViewX viewer = new DwgViewX();
			viewer.SetPrintArea(0, 0, 100, 50);
			Assert.Equal("SetPrintArea(0, 0, 100, 50)", Last());
			viewer.SetPenWidth(7, 0.25);
			Assert.Equal("SetPenWidth(7, 0.25)", Last());
			viewer.Print();
			Assert.Equal("Print()", Last());
		}

		[Fact]
		public void DrawsAndSavesMarkups()
		{
			DwgViewX viewer = new DwgViewX();
			viewer.MarkerRedLine();
			Assert.Equal("MarkerRedLine()", Last());
			viewer.SaveMarkupFile("plan.mkp");
			Assert.Equal("SaveMarkupFile(\"plan.mkp\")", Last());
		}

		[Fact]
		public void MeasuresDistanceAndArea()
		{
			DwgViewX viewer = new DwgViewX();
			viewer.Measure();
			Assert.Equal("Measure()", Last());
			viewer.Area();
			Assert.Equal("Area()", Last());
		}

		[Fact]
		public void ReadsTheBlockAttributesThatWereSet()
		{
			DwgViewX viewer = new DwgViewX();
			// set_ and get_ are the accessors of the indexed property CurBlkValueByIndex.
			viewer.set_CurBlkValueByIndex(2, "Door");
			Assert.Equal("Door", viewer.get_CurBlkValueByIndex(2));
			string tag = "none", value = "none";
			// Index 2 returns 1 and fills both ref arguments: the tag TAG2 and the value set
			// above.
			Assert.Equal(1, viewer.GetCurBlockDataValuebyIndex(2, ref tag, ref value));
			Assert.Equal("TAG2", tag);
			Assert.Equal("Door", value);
			tag = value = "none";
			// Unset index 3 returns 0 and leaves the ref arguments untouched. That is why both
			// were reset to "none" first.
			Assert.Equal(0, viewer.GetCurBlockDataValuebyIndex(3, ref tag, ref value));
			Assert.Equal("none", tag);
			Assert.Equal("none", value);
		}

		[Fact]
		public void SelectsEntitiesByHandle()
		{
			DwgViewX viewer = new DwgViewX();
			viewer.SelectEntityBegin();
			// Each append returns the selection count so far: "1F" gives 1 and "20" gives 2.
			Assert.Equal(1, viewer.AppendSelectedEnt("1F"));
			Assert.Equal(2, viewer.AppendSelectedEnt("20"));
			Assert.Equal("20", viewer.GetHandleByIndex(1));
			// An index past the end yields an empty string rather than an exception.
			Assert.Equal("", viewer.GetHandleByIndex(2));
			viewer.ClearSelectEnitities();
			// After clearing, even index 0 is empty.
			Assert.Equal("", viewer.GetHandleByIndex(0));
		}

		[Fact]
		public void ShowsTheDialogsAndRefusesARegistrationCode()
		{
			DwgViewX viewer = new DwgViewX();
			viewer.Layer();
			Assert.Equal("Layer()", Last());
			viewer.AboutBox();
			Assert.Equal("AboutBox()", Last());
			viewer.SetRegCode("ANY-CODE");
			// Any registration code is refused, which shows as a non-empty last error.
			Assert.NotEqual("", viewer.GetLastError());
		}

		[Fact]
		public void MouseEventsReachTheHandlersAddedToTheEventProvider()
		{
			DwgViewX viewer = new DwgViewX();
			// Mono does not start the event provider on viewer.MouseDown += ...; .NET Framework does so this way.
			ComEventInterfaceAttribute events = (ComEventInterfaceAttribute)typeof(_DDwgViewXEvents_Event).GetCustomAttributes(typeof(ComEventInterfaceAttribute), false)[0];
			_DDwgViewXEvents_Event provider = (_DDwgViewXEvents_Event)Activator.CreateInstance(events.EventProvider, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { viewer }, null);
			// An undisposed provider's finalizer aborts Mono at exit, which would hide a failed assertion.
			try
			{
				List<string> calls = new List<string>();
				_DDwgViewXEvents_MouseDownEventHandler down = (button, shift, x, y) => calls.Add("down " + button + " " + shift + " " + x + " " + y);
				_DDwgViewXEvents_MouseDownEventHandler second = (button, shift, x, y) => calls.Add("second " + x);
				_DDwgViewXEvents_MouseUpEventHandler up = (button, shift, x, y) => calls.Add("up " + button + " " + shift + " " + x + " " + y);
				// Removing a handler that was never added must not throw or affect later
				// additions.
				provider.MouseDown -= down;
				provider.MouseUp += up;
				// Handlers fire in the order they were added, so down runs before second.
				provider.MouseDown += down;
				provider.MouseDown += second;
				Click(1, 4, 30, 40);
				// up was attached first but runs last, because Click raises MouseDown before
				// MouseUp.
				Assert.Equal(new[] { "down 1 4 30 40", "second 30", "up 1 4 30 40" }, calls);
				calls.Clear();
				provider.MouseDown -= down;
				Click(2, 0, 5, 6);
				// With down removed, only second still gets MouseDown.
				Assert.Equal(new[] { "second 5", "up 2 0 5 6" }, calls);
				calls.Clear();
				((IDisposable)provider).Dispose();
				// Once the provider is disposed, Click reaches no handler. The finally block
				// disposes it a second time, so Dispose must tolerate being called twice.
				Click(1, 0, 7, 8);
				Assert.Empty(calls);
			}
			finally
			{
				((IDisposable)provider).Dispose();
			}
		}
	}
}
