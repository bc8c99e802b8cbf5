using System;
using System.Drawing;
using System.Windows.Forms;
using SmartGame;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartGame.Tests
{
	/// <summary>
	/// Ecran qui note ce que la fenetre et SGGlobals lui transmettent
	/// </summary>
	public class RecordingScreen : SGScreen
	{
		public string mCalls = "";

		public override void RefreashTotalScreen() { }
		public override void Init()
		{
			mCalls += "Init;";
			mBufferImage = new Bitmap(240, 320);
			using (Graphics g = Graphics.FromImage(mBufferImage))
				g.Clear(Color.Red);
		}
		public override void Update() { mCalls += "Update;"; }
		public override void Dispose() { mCalls += "Dispose;"; }
		public override void OnMouseDown(Point MousePos) { mCalls += "Down" + MousePos + ";"; }
		public override void OnMouseMove(Point MousePos) { mCalls += "Move" + MousePos + ";"; }
		public override void OnMouseUp(Point MousePos) { mCalls += "Up" + MousePos + ";"; }
		public override void GotFocus() { mCalls += "GotFocus;"; }
		public override void LostFocus() { mCalls += "LostFocus;"; }
	}

	/// <summary>
	/// Fenetre dont les evenements de souris et de focus se declenchent depuis les tests
	/// </summary>
	public class TouchForm : SGForm
	{
		public TouchForm() : base(WindowMode.MODE_WINDOWED) { }

		public void Touch(string kind, MouseButtons buttons, int x, int y)
		{
			MouseEventArgs lArgs = new MouseEventArgs(buttons, 1, x, y, 0);
			if (kind == "Down") OnMouseDown(lArgs);
			else if (kind == "Move") OnMouseMove(lArgs);
			else OnMouseUp(lArgs);
		}

		public void Focus(bool got)
		{
			if (got) OnGotFocus(EventArgs.Empty);
			else OnLostFocus(EventArgs.Empty);
		}

		/// <summary>
		/// Fait tourner la boucle de messages jusqu'a ce que la condition soit vraie
		/// </summary>
		public static bool PumpUntil(Func<bool> condition)
		{
			DateTime lEnd = DateTime.Now.AddSeconds(5);
			while (!condition() && DateTime.Now < lEnd)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return condition();
		}
	}
}
