/*
 * Counts elapsed time up, or down from a set start time, with a Stopwatch, and keeps an mm:ss
 * string for display at a fixed screen position. Callers run Init, then Start, then poll Update
 * each frame; Update returns true when the time changed, so the caller knows to redraw. Stop
 * pauses the count and reset rewinds it to the start time.
 */
using System;
using System.Diagnostics;
using System.Drawing;

namespace Balls
{
    class Chronometer
    {
        private Stopwatch mTimer = new Stopwatch();

        /// <summary>
        /// Start time for countdowns and the value reset restores; mTime is the current shown
        /// value.
        /// </summary>
        public TimeSpan mInitTime;
        public TimeSpan mTime;

        private bool mReverse;

        public Point Position;
        public string mTimeStr;

        public Chronometer(int PosX, int PosY)
        {
            mTimer.Reset();
            Position.X = PosX;
            Position.Y = PosY;
        }

        public Chronometer(bool reverse, int PosX, int PosY)
        {
            mReverse = reverse;
            mTimer.Reset();
            Position.X = PosX;
            Position.Y = PosY;
        }

        public void Init(int minutes, int secondes, bool reverse)
        {
            // Hours are always zero and extra seconds roll into minutes, e.g. Init(1, 90, false)
            // gives 2:30.
            mInitTime = new TimeSpan(0, minutes, secondes);
            mTime = new TimeSpan(0, minutes, secondes);
            mTimer.Reset();
            mReverse = reverse;
        }

        public void Start()
        {
            mTimer.Start();
        }

        public void Stop()
        {
            mTimer.Stop();
        }

        public void reset()
        {
            mTime = mInitTime;
            mTimer.Reset();
        }

        public bool Update()
        {
            bool update = false;

            if (mTimer.IsRunning)
            {
                TimeSpan lSessionTimeSpan = mTimer.Elapsed;

                if (!mReverse)
                {
                    // TotalSeconds keeps fractions, so this is true on almost every call while
                    // running, not once per second.
                    if (lSessionTimeSpan.TotalSeconds != mTime.TotalSeconds)
                    {
                        mTime = lSessionTimeSpan;
                        mTimeStr = string.Format("{0:00}:{1:00}", mTime.Minutes, mTime.Seconds);
                        update = true;
                        // The count stops at 59:59, the last time "mm:ss" can show.
                        if (mTime.Minutes >= 59 && mTime.Seconds >= 59)
                        {
                            Stop();
                        }
                    }
                }
                else
                {

                    // Remaining time is start minus elapsed, e.g. start 1:00 after 15.5 s gives
                    // 0:44.5, shown as 00:44.
                    if (mInitTime.Subtract(lSessionTimeSpan).TotalSeconds != mTime.TotalSeconds)
                    {
                        mTime = mInitTime.Subtract(lSessionTimeSpan);
                        mTimeStr = string.Format("{0:00}:{1:00}", mTime.Minutes, mTime.Seconds);
                        update = true;
                        // Stops at zero or below; since the check runs only on Update, mTime can
                        // end slightly negative.
                        if (mTime.TotalMinutes <= 0 && mTime.TotalSeconds <= 0)
                        {
                            Stop();
                        }
                    }
                }
                
                
            }

            return update;
        }
    }
}
