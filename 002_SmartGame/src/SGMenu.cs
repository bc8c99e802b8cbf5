/*
 * Builds a menu screen from a ParamFile. Init loads a background and one pressed image per button
 * from embedded resources, and the buffer starts as a copy of the background. Mouse events only
 * change each MenuButton's state; SGMenu.Update then paints each pending transition onto the
 * buffer and settles the state. OnMouseUp records the released button in mSelectedButton for the
 * caller to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Reflection;

namespace SmartGame
{
	/// <summary>
	/// The JUST_ states mark a change not yet painted, and BS_INACTIF makes a button ignore the
	/// mouse.
	/// </summary>
	public enum ButtonState
	{
		BS_JUST_RELEASED,
		BS_RELEASED,
		BS_JUST_PRESSED,
		BS_PRESSED,
		BS_INACTIF
	}

	public class MenuButton
	{
		public Image mPressedImage;		// Image du boutton pressé
		public Image mReleasedImage;	// Image du boutton en temps normal
		public Point mImagePosition;	// Coordonnée du boutton);
		public Rectangle mClicZone;		// Zone de clique du boutton

		public string mName;			// Son nom
		public ButtonState mState;		// Son état

		/// <summary>
		/// Constructeur du boutton
		/// </summary>
		/// <param name="name">Nom du bouton.</param>
		/// <param name="pos">La position du boutton.</param>
		/// <param name="releasedImage">L'image du boutton au repos.</param>
		/// <param name="pressedImage">L'image du boutton appuye</param>
		/// <param name="clicZone">La zone de clique du bouton</param>
		public MenuButton(string name, Point pos, Image releasedImage, Image pressedImage, Rectangle clicZone)
		{
			mName = name;
			mImagePosition = pos;
			mPressedImage = pressedImage;
			mReleasedImage = releasedImage;
			mClicZone = clicZone;
			mState = ButtonState.BS_RELEASED;
		}

		/// <summary>
		/// Met a jour le bouton
		/// </summary>
		public void Update()
		{
			// Advances pending transitions without drawing; SGMenu.Update does the same steps
			// itself together with the painting.
			if (mState == ButtonState.BS_JUST_PRESSED)
				mState = ButtonState.BS_PRESSED;
			else if (mState == ButtonState.BS_JUST_RELEASED)
				mState = ButtonState.BS_RELEASED;
		}

		public void Dispose()
		{
			if (mPressedImage != null) mPressedImage.Dispose();
			if (mReleasedImage != null) mReleasedImage.Dispose();
		}

		/// <summary>
		/// Teste si la position contient le bouton
		/// </summary>
		/// <param name="pos">La position du point à tester.</param>
		/// <returns>True si le point est dans le bouton</returns>
		public bool Contains(Point pos)
		{
			return mClicZone.Contains(pos);
		}


	}

	public class SGMenu : SGScreen
	{
		public List<MenuButton> mButtons;
		public MenuButton mSelectedButton = null;
		public ParamFile mParameters;

		protected Image mBackImage;

		public SGMenu(ParamFile parameters)
		{
			this.mParameters = parameters;
		}

		public override void RefreashTotalScreen()
		{
			// Rebuilds the buffer from a fresh copy of the background, so anything painted earlier
			// is lost. Pressed buttons get their pressed image, and other buttons get their
			// released image when they have one.
			mBufferImage.Dispose();
			mBufferImage = new Bitmap(mBackImage);
			//On recontruit l image tampon avec les differents bouttons
			foreach (MenuButton bt in mButtons)
			{
				if (bt.mState == ButtonState.BS_PRESSED)
				{
					using (Graphics g = Graphics.FromImage(mBufferImage))
						g.DrawImage(bt.mPressedImage, bt.mImagePosition.X, bt.mImagePosition.Y);
				}
				else if (bt.mReleasedImage != null)
				{
					using (Graphics g = Graphics.FromImage(mBufferImage))
						g.DrawImage(bt.mReleasedImage, bt.mImagePosition.X, bt.mImagePosition.Y);
				}
			}
		}

		public override void Init()
		{
			string ResPath = mParameters.GetString("ResPath");
			Assembly thisExe = System.Reflection.Assembly.GetCallingAssembly();
			// Resources come from the assembly whose code called Init, under ResPath followed by
			// the BackImage value.
			mBackImage = new Bitmap(thisExe.GetManifestResourceStream(ResPath + mParameters.GetString("BackImage")));
			mBufferImage = new Bitmap(mBackImage);
			mButtons = new List<MenuButton>();
			//Creation des boutons
			for (int i = 0; i < mParameters.GetInt("NbButtons"); i++)
			{
				// Each button reads keys prefixed by its index. Button 0, for example, uses
				// B0_PosX, B0_PosY, B0_PressImg, B0_Name and B0_ClicX, B0_ClicY, B0_ClicTX,
				// B0_ClicTY, where the last two are the click zone's width and height.
				string pref = "B" + i.ToString() + "_";
				Point pos = new Point(mParameters.GetInt(pref + "PosX"), mParameters.GetInt(pref + "PosY"));
				Image pressimg = new Bitmap(thisExe.GetManifestResourceStream(ResPath + mParameters.GetString(pref + "PressImg")));
				Rectangle clic = new Rectangle(mParameters.GetInt(pref + "ClicX"), mParameters.GetInt(pref + "ClicY"), mParameters.GetInt(pref + "ClicTX"), mParameters.GetInt(pref + "ClicTY"));
				string name = mParameters.GetString(pref + "Name");
				// Buttons get no released image, so a release is drawn by copying back the
				// background that lies under the pressed image.
				mButtons.Add(new MenuButton(name, pos, null, pressimg, clic));
			}
		}

		public override void Update()
		{
			foreach (MenuButton bt in mButtons)
			{
				if (bt.mState == ButtonState.BS_JUST_PRESSED)
				{
					using (Graphics g = Graphics.FromImage(mBufferImage))
						g.DrawImage(bt.mPressedImage, bt.mImagePosition.X, bt.mImagePosition.Y);
					bt.mState = ButtonState.BS_PRESSED;
				}
				else if (bt.mState == ButtonState.BS_JUST_RELEASED)
				{
					using (Graphics g = Graphics.FromImage(mBufferImage))
						if (bt.mReleasedImage != null)
						{
							g.DrawImage(bt.mReleasedImage, bt.mImagePosition.X, bt.mImagePosition.Y);
						}
						else
						{
							// The restored patch has the pressed image's size at the button's
							// position, and it is read from the same spot of the background.
							Rectangle destRegion = new Rectangle(bt.mImagePosition.X, bt.mImagePosition.Y, bt.mPressedImage.Width, bt.mPressedImage.Height);
							g.DrawImage(mBackImage, destRegion, destRegion, GraphicsUnit.Pixel);
						}
					bt.mState = ButtonState.BS_RELEASED;
				}
			}
		}

		public override void Dispose()
		{
			mBackImage.Dispose();
			mBufferImage.Dispose();
			foreach (MenuButton bt in mButtons)
			{
				bt.mPressedImage.Dispose();
			}
		}

		public void OnMouseDownOrMove(Point MousePos)
		{
			foreach (MenuButton bt in mButtons)
			{
				// A press or move inside an active released button starts a press. Leaving a
				// pressed button, or a pressed button that has been made inactive, starts a
				// release. A button still in BS_JUST_PRESSED is left alone until Update settles
				// it.
				if (bt.Contains(MousePos) && bt.mState != ButtonState.BS_INACTIF)
				{
					if (bt.mState == ButtonState.BS_RELEASED)
						bt.mState = ButtonState.BS_JUST_PRESSED;
				}
				else
					if (bt.mState == ButtonState.BS_PRESSED)
						bt.mState = ButtonState.BS_JUST_RELEASED;
			}
		}

		public override void OnMouseDown(Point MousePos)
		{
			OnMouseDownOrMove(MousePos);
		}

		public override void OnMouseMove(Point MousePos)
		{
			OnMouseDownOrMove(MousePos);

		}

		public override void OnMouseUp(Point MousePos)
		{
			mSelectedButton = null;
			foreach (MenuButton bt in mButtons)
			{
				// Where click zones overlap, every button under the point is released and the last
				// one in the list becomes mSelectedButton. A release outside all buttons leaves it
				// null.
				if (bt.Contains(MousePos) && bt.mState != ButtonState.BS_INACTIF)
				{
					bt.mState = ButtonState.BS_JUST_RELEASED;
					mSelectedButton = bt;
				}
			}
		}
	}
}
