/*
 * A menu button whose released look follows an on/off flag. The base constructor gets null for the
 * released picture, which is then replaced by the on or off picture.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using SmartGame;

namespace Balls
{
    public class OnOffButton : MenuButton
    {
        public Image mOnImage;
        public Image mOffImage;
        public bool mOn;

        public OnOffButton(String name, Point pos, Image onImage, Image offImage, Image pressedImage, Rectangle clicZone, bool on)
            : base(name, pos, null, pressedImage, clicZone)
        {
            mOn = on;
            mOnImage = onImage;
            mOffImage = offImage;
            if (mOn)
            {
                mReleasedImage = mOnImage;
            }
            else
            {
                mReleasedImage = mOffImage;
            }
        }

        /// <summary>
        /// Only swaps the released picture. The buffer is not redrawn here.
        /// </summary>
        public void SetOn()
        {
            mOn = true;
            mReleasedImage = mOnImage;
        }
        public void SetOff()
        {
            mOn = false;
            mReleasedImage = mOffImage;
        }
    }
}
