/*
 * Stand-in for Microsoft.WindowsCE.Forms, which only the .NET Compact Framework of Windows CE has.
 * It holds only the members that SmartGame and Balls call: the LogFont description that
 * SGTools fills, with its enums, and a MessageWindow with its Hwnd, whose WndProc receives Message
 * values. No native window lies behind MessageWindow here; messages reach it when a caller hands
 * them in.
 */
namespace Microsoft.WindowsCE.Forms
{
	public enum LogFontCharSet { Default }

	public enum LogFontPrecision { Default }

	public enum LogFontClipPrecision { Default }

	public enum LogFontQuality { ClearType }

	public enum LogFontPitchAndFamily { Default }

	public class LogFont
	{
		public int Height;
		public int Escapement;
		public int Orientation;
		public string FaceName;
		public LogFontCharSet CharSet;
		public LogFontPrecision OutPrecision;
		public LogFontClipPrecision ClipPrecision;
		public LogFontQuality Quality;
		public LogFontPitchAndFamily PitchAndFamily;
	}

	public struct Message
	{
		public int Msg;
	}

	public class MessageWindow
	{
		// No native window lies behind it, so its handle is null.
		public System.IntPtr Hwnd
		{
			get { return System.IntPtr.Zero; }
		}

		protected virtual void WndProc(ref Message m)
		{
		}
	}
}
