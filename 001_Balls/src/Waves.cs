/*
 * Keeps a list of circles that spread from the touch point. Each Update grows every circle by a
 * fixed step and blends its colour in a straight line from a start colour to an end colour
 * according to its radius. A new circle is launched at the touch point once the newest one has
 * grown far enough. The oldest circle is dropped after one extra call at full size. A zero
 * position means no touch, so no circle is launched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SmartGame;

namespace Balls
{
    public class Wave
    {
        public Vector2D mPosition;
        public int mRay;
        public Color mColor;
        public bool mLastFrame;

        public Wave(Vector2D position, int ray, Color color)
        {
            mPosition = position;
            mRay = ray;
            mColor = color;
            mLastFrame = false;
        }

        public void IncRay(int speed)
        {
            mRay += speed;
        }

        public void SetColor(Color c)
        {
            mColor = c;
        }
    }

    public class Waves : System.Collections.Generic.List<Wave>
    {
        public float mStrength;

        private int mSpeed;
        private int mMinRay;
        private int mMaxRay;
        private int mRayToLaunchNextWave;
        private Color mStartColor;
        private Color mEndColor;

        public Waves(int speed, int minRay, int maxRay, int rayToLaunchNextWave, Color startColor, Color endColor, float strength)
        {
            mSpeed = speed;
            mMinRay = minRay;
            mMaxRay = maxRay;
            mRayToLaunchNextWave = rayToLaunchNextWave;
            mStartColor = startColor;
            mEndColor = endColor;
            mStrength = strength;
        }

        public void Update(Vector2D mousePos)
        {
            foreach (Wave w in this)
            {
                // A circle grows until it reaches mMaxRay, the last step cut short: with speed 5
                // and max 98, a ray of 95 grows to 98 and then stops.
                if (w.mRay < mMaxRay)
                {
                    w.IncRay(Math.Min(mSpeed, mMaxRay - w.mRay));
                    // Integer blend by ray over mMaxRay: start R 0, end R 200, max 100 and ray 50
                    // give 200*50/100+0 = 100.
                    int r = ((mEndColor.R - mStartColor.R) * w.mRay) / mMaxRay + mStartColor.R;
                    int g = ((mEndColor.G - mStartColor.G) * w.mRay) / mMaxRay + mStartColor.G;
                    int b = ((mEndColor.B - mStartColor.B) * w.mRay) / mMaxRay + mStartColor.B;
                    w.SetColor(Color.FromArgb(r, g, b));
                }
            }

            if (Count > 0)
            {
                // Waves are appended, so the last one is the newest and index 0 is the oldest.
                if (this[Count - 1].mRay >= mRayToLaunchNextWave)
                {
                    // A position equal to Vector2D.Zero counts as no touch.
                    if (!mousePos.Equals(Vector2D.Zero))
                    {
                        Add(new Wave(mousePos, mMinRay, Color.Black));
                    }
                }
                // A full-size oldest wave is first flagged and is removed only on the next call,
                // so it survives one update at mMaxRay.
                if (this[0].mRay >= mMaxRay)
                {
                    if (!this[0].mLastFrame)
                    {
                        this[0].mLastFrame = true;
                    }
                    else
                    {
                        Remove(this[0]);
                    }
                }
            }
            else
            {
                if (!mousePos.Equals(Vector2D.Zero))
                {
                    Add(new Wave(mousePos, mMinRay, Color.Black));
                }
            }
        }
    }
}
