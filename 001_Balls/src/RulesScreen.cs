/*
 * Shows a static page drawn into an off-screen buffer, with one quit button run by a small state
 * machine. Init loads the layout values and pictures from embedded resources and paints the buffer
 * once. The touch handlers only change the button state; Update later paints the matching look
 * into the buffer and moves the state forward. Lifting the finger on the button switches to
 * another screen.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;

using SmartGame;

namespace Balls
{
    public class RulesScreen : SGScreen
    {
        Image mBackImage;
        MenuButton mQuitBtn;

        public RulesScreen()
            : base()
        {
        }

        /// <summary>
        /// Repaints the whole buffer from the background. The pressed picture is added only in the
        /// settled Pressed state, because Update paints the in-between states.
        /// </summary>
        public override void RefreashTotalScreen()
        {
            // Create the buffer
            using (Graphics lTotalScreenDC = Graphics.FromImage(mBufferImage))
            {
                // Draw background
                lTotalScreenDC.DrawImage(mBackImage, 0, 0);

                if (mQuitBtn.mState == ButtonState.BS_PRESSED)
                {
                    lTotalScreenDC.DrawImage(mQuitBtn.mPressedImage, mQuitBtn.mImagePosition.X, mQuitBtn.mImagePosition.Y);
                }
            }
        }

        public override void Init()
        {
            String lPreResourceId = @"Balls.Ressources.Rules.";
            Assembly lAssembly = Assembly.GetExecutingAssembly();
            //
            ParamFile lParams = new ParamFile(lAssembly.GetManifestResourceStream(lPreResourceId + @"Rules.param"));
            // Only the background name goes through localization; the button picture uses its
            // resource name as written.
            mBackImage = new Bitmap(lAssembly.GetManifestResourceStream(lPreResourceId + SGLoca.GetLocalFileName(lParams.GetString("BackImg"))));

            mBufferImage = new Bitmap(SGGlobals.gScreenSize.Width, SGGlobals.gScreenSize.Height);

            // Quit button
            Point lQuitBtnPoint = new Point(lParams.GetInt("BQuit_PosX"), lParams.GetInt("BQuit_PosY"));
            Image lQuitBtnImage = new Bitmap(lAssembly.GetManifestResourceStream(lPreResourceId + lParams.GetString("BQuit_PressImg")));
            Rectangle lQuitClickZone = new Rectangle(lParams.GetInt("BQuit_ClicX"), lParams.GetInt("BQuit_ClicY"), lParams.GetInt("BQuit_ClicTX"), lParams.GetInt("BQuit_ClicTY"));

            // Because the released image is null, Update restores the background under the button
            // on release instead of drawing a picture.
            mQuitBtn = new MenuButton(lParams.GetString("BQuit_Name"), lQuitBtnPoint, null, lQuitBtnImage, lQuitClickZone);

            // This call needs mBackImage and mBufferImage to be set first, so it stays last.
            RefreashTotalScreen();
        }

        public override void Update()
        {
            if (mQuitBtn.mState == ButtonState.BS_JUST_PRESSED)
            {
                // Update the button
                using (Graphics lTotalScreenDC = Graphics.FromImage(mBufferImage))
                {
                    lTotalScreenDC.DrawImage(mQuitBtn.mPressedImage, mQuitBtn.mImagePosition.X, mQuitBtn.mImagePosition.Y);
                }
                // Moves to the next value in the enum's declared order, so the press is painted
                // only once.
                ++mQuitBtn.mState;
            }
            else if (mQuitBtn.mState == ButtonState.BS_JUST_RELEASED)
            {
                // Update the button
                using (Graphics lTotalScreenDC = Graphics.FromImage(mBufferImage))
                {
                    if (mQuitBtn.mReleasedImage == null)
                    {
                        // The area to restore takes the pressed picture's size. For example, a
                        // 40x20 picture at (10, 200) restores background pixels 10 to 49 across
                        // and 200 to 219 down.
                        Rectangle lTransRect = new Rectangle(mQuitBtn.mImagePosition.X, mQuitBtn.mImagePosition.Y, mQuitBtn.mPressedImage.Width, mQuitBtn.mPressedImage.Height);
                        lTotalScreenDC.DrawImage(mBackImage, lTransRect, lTransRect, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        lTotalScreenDC.DrawImage(mQuitBtn.mPressedImage, mQuitBtn.mImagePosition.X, mQuitBtn.mImagePosition.Y);
                    }
                }
                ++mQuitBtn.mState;
            }
        }

        public override void Dispose()
        {
            mBackImage.Dispose();
            mBufferImage.Dispose();
            mQuitBtn.Dispose();
        }

        public void OnMouseDownOrMove(Point MousePos)
        {
            // Sliding off a pressed button starts its release. Sliding back on presses it again
            // only once it has fully returned to Released.
            if (mQuitBtn.Contains(MousePos))
            {
                if (mQuitBtn.mState == ButtonState.BS_RELEASED)
                {
                    mQuitBtn.mState = ButtonState.BS_JUST_PRESSED;
                }
            }
            else
            {
                if (mQuitBtn.mState == ButtonState.BS_PRESSED)
                {
                    mQuitBtn.mState = ButtonState.BS_JUST_RELEASED;
                }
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
            // A disabled button ignores the lift. Any other state, even Released, is set to
            // Releasing.
            if (mQuitBtn.Contains(MousePos) && mQuitBtn.mState != ButtonState.BS_INACTIF)
            {
                mQuitBtn.mState = ButtonState.BS_JUST_RELEASED;
                SGGlobals.ChangeScreen(SGGlobals.gCurrentForm.mScreens[(int)GameScreen.GS_MENU]);
            }
        }
    }
}
