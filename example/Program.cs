/*
 * Opens the drawing named by the first command-line argument, prints the control's last error,
 * zooms and pans the view, then selects two entities by handle and prints both handles back.
 */
using System;
using DWGVIEWXLib;

namespace Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			DwgViewX viewer = new DwgViewX();
			viewer.SetDwgFile(args[0]);
			Console.WriteLine("GetLastError: \"" + viewer.GetLastError() + "\"");
			viewer.ZoomAll();
			viewer.ZoomIn();
			viewer.Pan(10, -5);
			viewer.SelectEntityBegin();
			viewer.AppendSelectedEnt("2A");
			Console.WriteLine("selected: " + viewer.AppendSelectedEnt("2B"));
			viewer.SelectEntityEnd();
			Console.WriteLine("handles: " + viewer.GetHandleByIndex(0) + ", " + viewer.GetHandleByIndex(1));
		}
	}
}
