/*
 * Draws a black screen with one line of bold white text, centred horizontally and raised by the
 * font size from the vertical middle. Init must run first because it creates the buffer, clears
 * mClicked and draws once; after that only a mouse press changes state, by setting mClicked for
 * derived screens to read.
 */
using System.Drawing;

namespace SmartGame
{
	public class SGBlackScreen : SGScreen
	{
		private string mText;
		private int mTextSize;
		private Size mSize;
		protected bool mClicked;
		public SGBlackScreen(System.Drawing.Size size, string text, int textSize)
		{
			mSize = size;
			mText = text;
			mTextSize = textSize;
		}

		public override void RefreashTotalScreen()
		{
			using (Graphics g = Graphics.FromImage(mBufferImage))
			{
				g.Clear(Color.Black);

				//On crée un font pour dessiner
				using (Font tr = new Font("Times New Roman", mTextSize, FontStyle.Bold))
				using (SolidBrush brush = new SolidBrush(Color.FromArgb(255,255,255)))
				{
					//On dessine
					int textSize = (int)(g.MeasureString(mText, tr).Width / 2f);
					// Half the measured width is taken off the centre, e.g. a 240-pixel buffer and
					// a 100-pixel-wide text give x = 120 - 50 = 70.
					g.DrawString(mText, tr, brush, mBufferImage.Width/2 - textSize, mBufferImage.Height / 2 - mTextSize);
				}
			}
		}

		public override void Init()
		{
			mBufferImage = new Bitmap(mSize.Width, mSize.Height);
			mClicked = false;
			RefreashTotalScreen();
		}

		public override void Update()
		{
		}

		public override void Dispose()
		{
			mBufferImage.Dispose();
		}

		public override void OnMouseDown(Point MousePos)
		{
			mClicked = true;
		}

		public override void OnMouseMove(Point MousePos)
		{
		}

		public override void OnMouseUp(Point MousePos)
		{
		}


	}
}
