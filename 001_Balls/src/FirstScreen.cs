/*
 * Title screen: shows one image from embedded resources and switches to the menu once a tap is
 * released. Init loads the image and clears the press flag. RefreashTotalScreen only points the
 * draw buffer at that image, so nothing is composed each frame and Update has nothing to do.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using SmartGame;


namespace Balls
{
    public class FirstScreen : SGScreen
    {
        public FirstScreen()
        {
        }

        public override void RefreashTotalScreen()
        {
            // The buffer now refers to the back image itself, not a copy of it, and the bitmap it
            // held before is released.
            if (mBufferImage != mBackImage) mBufferImage.Dispose();
            mBufferImage = mBackImage;
        }

        public override void Init()
        {
            string lRessourcesPath = @"Balls.Ressources.Menu.";
            Assembly lAssembly = Assembly.GetExecutingAssembly();

            mBackImage = new Bitmap(lAssembly.GetManifestResourceStream(lRessourcesPath + @"Title.jpg"));
            mBufferImage = new Bitmap(SGGlobals.gScreenSize.Width, SGGlobals.gScreenSize.Height);

            MouseIsDown = false;

            RefreashTotalScreen();
        }

        public override void Update()
        {
        }

        public override void Dispose()
        {
            mBackImage.Dispose();
            mBufferImage.Dispose();
        }

        public override void OnMouseDown(Point MousePos)
        {
            MouseIsDown = true;
        }

        public override void OnMouseMove(Point MousePos)
        {
            
        }

        public override void OnMouseUp(Point MousePos)
        {
            // Only a press made on this screen counts, since Init clears the flag; a release on
            // its own does nothing.
            if (MouseIsDown)
            {
                SGGlobals.ChangeScreen(SGGlobals.gCurrentForm.mScreens[(int)GameScreen.GS_MENU]);
            }
        }

        Image mBackImage;
        bool MouseIsDown;
    }
}
