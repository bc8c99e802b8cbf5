using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmartGame
{
	/// <summary>
	/// Fenetre du jeu : fait tourner l'ecran courant (SGGlobals.gCurrentScreen)
	/// </summary>
	public class SGForm : Form
	{
		public enum WindowMode { MODE_WINDOWED };

		public SGScreen[] mScreens;
		public Timer Timer;

		public SGForm(WindowMode mode)
		{
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			Timer = new Timer();
			Timer.Tick += new EventHandler(OnTimerTick);
		}

		/// <summary>
		/// La taille de l'ecran n'est connue qu'apres le constructeur du jeu
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			ClientSize = SGGlobals.gScreenSize;
			Timer.Enabled = true;
			base.OnLoad(e);
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			if (SGGlobals.gCurrentScreen != null)
			{
				SGGlobals.gCurrentScreen.Update();
				Invalidate();
			}
		}

		/// <summary>
		/// Le tampon de l'ecran couvre toute la fenetre : pas d'effacement du fond
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (SGGlobals.gCurrentScreen != null && SGGlobals.gCurrentScreen.mBufferImage != null)
				e.Graphics.DrawImage(SGGlobals.gCurrentScreen.mBufferImage, 0, 0);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (SGGlobals.gCurrentScreen != null)
				SGGlobals.gCurrentScreen.OnMouseDown(new Point(e.X, e.Y));
		}

		/// <summary>
		/// Sur un ecran tactile, un deplacement n'existe que doigt pose
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (SGGlobals.gCurrentScreen != null && e.Button != MouseButtons.None)
				SGGlobals.gCurrentScreen.OnMouseMove(new Point(e.X, e.Y));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (SGGlobals.gCurrentScreen != null)
				SGGlobals.gCurrentScreen.OnMouseUp(new Point(e.X, e.Y));
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			if (SGGlobals.gCurrentScreen != null)
				SGGlobals.gCurrentScreen.GotFocus();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (SGGlobals.gCurrentScreen != null)
				SGGlobals.gCurrentScreen.LostFocus();
		}
	}
}
