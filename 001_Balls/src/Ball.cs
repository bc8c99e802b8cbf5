/*
 * Moves the player's ball one step per Update using the static Level state. It sums the
 * accelerations from physics obstacles, world drag and attraction, and the touch wave, then
 * resolves rebound and death obstacles, and finally integrates speed and position. Collisions are
 * found by walking the ball's perimeter points over each obstacle's mask; the middle of the
 * longest run on black pixels becomes the contact point that CalculateRebound uses. Once a death
 * obstacle is hit, an animation index is set and later Updates only advance its frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using SmartGame;


namespace Balls
{
    enum GameState
    {
        GS_STARTER,     /**< When the player has started the level, before the countdown */
        GS_GAME,        /**< During the game. The player can play and move the ball. The countdown is running. */
        GS_WIN,         /**< When ball has hit the levle exit door. The Winn animation has started. */
        GS_LOOSE,       /**< Between the player death and the retry */
        GS_WIN_WORLD    /**< When the player win the level but don't have picked all the star. */
    }

    /// <summary>
    /// mPosition is the top-left of the ball image; mCenter and the perimeter points are pixel
    /// offsets from it.
    /// </summary>
    class Ball
    {

        /**
         * Constructor 
         * 
         * @param image : The Image of this Ball
         * @param position : The position of this Ball
         * @param perimeter : The perimeter of this Ball
         * @param center : The center of this Ball
         * @param anims : The different animations that this ball can perform   
         * @param animOffsets : The offsets of the animations
         * @param winAnim : The index of the win animation in the anims List
         * 
         */
        public Ball(Image image, Vector2D position, List<Vector2D> perimeter, Vector2D centre, List<List<Image>> anims, List<Point> animOffset, int winAnim)
        {
            mImage = image;
            mPosition = position;
            mLastPosition = position;
            mSpeed = Vector2D.Zero;
            mAcceleration = Vector2D.Zero;
            mPerimeter = perimeter;
            mCenter = centre;
            mAnims = anims;
            mCurrentFrame = 0;
            // -1 means no animation is playing, which lets Update run the physics.
            mCurrentAnim = -1;
            mAnimOffset = animOffset;
            mWinAnim = winAnim;
            mAlreadyBounded = false;
            mAnimTimer = 0.0f;
            mIsTouchingReboundObstacle = false;
            mBoueSoundPlaying = false;
        }

        /**
         * The update of the Ball (cf GameEngine.ppt)
         *    
         */
        public void Update()
        {
            // While an animation plays, physics is frozen and only the frame counter advances; the
            // counter is not bounded here.
            if (mCurrentAnim >= 0)
            {
                mCurrentFrame++;
                return;
            }

            // Acceleration is rebuilt from zero each step so forces never carry over, and clearing
            // mAlreadyBounded lets only the first rebound of this step bounce.
            mAcceleration = Vector2D.Zero;
            mAlreadyBounded = false;
            CalculatePhysicsObjectsImpact();

            // Rebounds are handled after all forces are summed, because CalculateRebound removes
            // the part of the total acceleration that points into the obstacle.
            CalculateLevelPhysicsImpact();

            CalculateWavesImpact();

            bool lIsTouchingReboundObstacleNow = false;

            foreach (Obstacle obstacle in Level.Obstacles)
            {
                if (obstacle.mType == ObstacleType.OT_REBOUND)
                {
                    Vector2D lColPoint = GetCollisionPoint(obstacle);

                    if (!lColPoint.Equals(new Vector2D(-1, -1)))
                    {
                        CalculateRebound(lColPoint, obstacle);
                        lIsTouchingReboundObstacleNow = true;

                        // The sound plays only when contact begins, not on every step the ball
                        // stays against rebound obstacles.
                        if (!mIsTouchingReboundObstacle)
                        {
                            if (obstacle.mReboundFactor > 1)
                            {
                                Level.Sounds[(int)LevelSound.LS_BIG_REBOUND].Play();
                            }
                            else
                            {
                                Level.Sounds[(int)LevelSound.LS_REBOUND].Play();
                            }
                            mIsTouchingReboundObstacle = true;
                        }
                    }
                }
                else if (obstacle.mType == ObstacleType.OT_DEATH)
                {
                    Vector2D lColPoint = GetCollisionPoint(obstacle);
                    if (!lColPoint.Equals(new Vector2D(-1, -1)))
                    {
                        // A later death obstacle in the same loop overwrites the animation, and
                        // the position is still integrated at the end of this step.
                        mIsDead = true;
                        mCurrentAnim = obstacle.mBallAnim;

                        // Ground and wood play LS_ECLATE when the first death animation is chosen,
                        // ice when the obstacle moves; every other case plays LS_TROU.
                        if (((Level.World == World.W_GROUND || Level.World == World.W_WOOD) && mCurrentAnim == 0) || (Level.World == World.W_ICE && obstacle.mIsMoving))
                        {
                            Level.Sounds[(int)LevelSound.LS_ECLATE].Play();
                        }
                        else
                        {
                            Level.Sounds[(int)LevelSound.LS_TROU].Play();
                        }
                        
                    }
                }
            }

            // Clearing the flag once no rebound obstacle touches lets the next contact play a
            // sound again.
            if (!lIsTouchingReboundObstacleNow)
            {
                mIsTouchingReboundObstacle = false;
            }

            // Euler step: e.g. speed (-5,0) with acceleration (0.5,0) becomes (-4.5,0), and the
            // position then moves by that new speed.
            mSpeed = mSpeed + mAcceleration;
            mPosition = mPosition + mSpeed;
        }



        /// <summary>
        /// lBouePlaying records whether any ground or wood physics obstacle is touched this step,
        /// so the LS_PHYSICS sound starts on entry and stops only after the ball has left all of
        /// them.
        /// </summary>
        public void CalculatePhysicsObjectsImpact()
        {
            bool lBouePlaying = false;

            foreach (Obstacle lObstacle in Level.Obstacles)
            {
                if (lObstacle.mType == ObstacleType.OT_PHYSICS)
                {
                    Vector2D lColPoint = GetCollisionPoint(lObstacle);

                    if (!lColPoint.Equals(new Vector2D(-1, -1)))
                    {
                        switch (Level.World)
                        {
                            case World.W_GROUND:
                            case World.W_WOOD:
                                // Drag proportional to speed: coefficient 0.1 at speed (-5,0) adds
                                // (0.5,0).
                                mAcceleration = mAcceleration - lObstacle.mFrictionCoef * mSpeed;

                                if (!mBoueSoundPlaying)
                                {
                                    Level.Sounds[(int)LevelSound.LS_PHYSICS].Play();
                                    mBoueSoundPlaying = true;
                                }

                                lBouePlaying = true;
                                break;
                            case World.W_ICE:
                                // Centre of the mask in level coordinates: the point the ball is
                                // pulled toward and placed on when ejected.
                                Vector2D lMidPoint = lObstacle.mPosition + lObstacle.mMaskRelativePosition + new Vector2D(lObstacle.mMask.Width, lObstacle.mMask.Height) / 2;

                                if (!lObstacle.mIsRejecting)
                                {
                                    // Vector from the ball's centre to that point, rescaled to
                                    // length mAspiration, so the pull does not depend on distance.
                                    Vector2D lVector = lMidPoint - mPosition - mCenter;
                                    lVector = lObstacle.mAspiration / lVector.Norm() * lVector;

                                    mAcceleration = mAcceleration + lVector;
                                }

                                // Ejection happens only when the ball's whole image box lies
                                // inside the obstacle's current frame. The ball is then centred on
                                // the mask, given mRejectSpeed, and its acceleration is cleared;
                                // world drag and the wave still add to it later in this step.
                                if (mPosition.X > lObstacle.mPosition.X &&
                                   mPosition.Y > lObstacle.mPosition.Y && 
                                   mPosition.X + mImage.Width < lObstacle.mPosition.X + lObstacle.mImages[lObstacle.mCurrentFrame].Width &&
                                   mPosition.Y + mImage.Height < lObstacle.mPosition.Y + lObstacle.mImages[lObstacle.mCurrentFrame].Height &&
                                   !lObstacle.mIsRejecting)
                                {
                                    

                                    mPosition = lMidPoint - mCenter;
                                    mSpeed = lObstacle.mRejectSpeed;
                                    mAcceleration = Vector2D.Zero;

                                    lObstacle.mIsRejecting = true;

                                    Level.Sounds[(int)LevelSound.LS_PHYSICS].Play();
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // mIsRejecting clears only once the ball no longer touches this obstacle,
                        // so while it leaves there is no pull and no second ejection.
                        lObstacle.mIsRejecting = false;
                    }
                }
            }

            if (mBoueSoundPlaying && !lBouePlaying)
            {
                Level.Sounds[(int)LevelSound.LS_PHYSICS].Stop();

                mBoueSoundPlaying = false;
            }
        }

        /// <summary>
        /// e.g. WorldAttraction 0.2 adds -0.2 to X acceleration every step, on top of drag
        /// proportional to speed.
        /// </summary>
        public void CalculateLevelPhysicsImpact()
        {
            mAcceleration = mAcceleration - Level.WorldFrictionsCoef * mSpeed;
            mAcceleration.X = mAcceleration.X - Level.WorldAttraction;
        }

        /// <summary>
        /// Pushes the ball away from the touch point along the line from the touch to mPosition,
        /// the image's top-left corner and not mCenter, with a push of length mStrength.
        /// </summary>
        private void CalculateWavesImpact()
        {
            if (!Level.MousePos.Equals(Vector2D.Zero))
            {
                Vector2D lVector = mPosition - Level.MousePos;
                lVector = Level.Waves.mStrength / lVector.Norm() * lVector;

                mAcceleration = mAcceleration + lVector;
            }
        }

        /**
         * Find the collision point with an Obstacle if there's one, else return (-1,-1)
         * 
         * @param obstacle
         * 
         */
        public Vector2D GetCollisionPoint(Obstacle obstacle)
        {
            Vector2D lReturnValue = new Vector2D(-1, -1);

            // Cheap box test first: the ball image rectangle against the mask rectangle at the
            // obstacle position plus mask offset, edges inclusive. The pixel scan runs only on
            // overlap, and mIsUnder records the result.
            if (mPosition.X <= obstacle.mPosition.X + obstacle.mMaskRelativePosition.X + obstacle.mMask.Width &&
                mPosition.X + mImage.Width >= obstacle.mPosition.X + obstacle.mMaskRelativePosition.X &&
                mPosition.Y <= obstacle.mPosition.Y + obstacle.mMaskRelativePosition.Y + obstacle.mMask.Height &&
                mPosition.Y + mImage.Height >= obstacle.mPosition.Y + obstacle.mMaskRelativePosition.Y)
            {
                obstacle.mIsUnder = true;

                Rectangle lRectangle = new Rectangle(0, 0, obstacle.mMask.Width, obstacle.mMask.Height);
                // Mask pixels are copied out as 32-bit values row by row, so point (x, y) sits at
                // y * width + x.
                BitmapData lData = ((Bitmap)obstacle.mMask).LockBits(lRectangle, ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
                int[] lPixels = new int[obstacle.mMask.Width * obstacle.mMask.Height];
                System.Runtime.InteropServices.Marshal.Copy(lData.Scan0, lPixels, 0, obstacle.mMask.Width * obstacle.mMask.Height);

                int mesurment = 0;
                int max = 0;

                // Walks the perimeter in order and counts runs of consecutive points on black mask
                // pixels; a point off the mask or on any other colour ends a run.
                for (int i = 0; i < mPerimeter.Count; i++)
                {
                    Vector2D lVector = mPerimeter[i];
                    int x = (int)(lVector.X + mPosition.X - obstacle.mPosition.X - obstacle.mMaskRelativePosition.X);
                    int y = (int)(mPerimeter[i].Y + mPosition.Y - obstacle.mPosition.Y - obstacle.mMaskRelativePosition.Y);

                    if (x >= 0 && y >= 0 && x < obstacle.mMask.Width && y < obstacle.mMask.Height)
                    {

                        Color lColor = Color.FromArgb(lPixels[y * obstacle.mMask.Width + x]);

                        if (lColor.R == 0 && lColor.G == 0 && lColor.B == 0)
                        {
                            mesurment++;
                            obstacle.mIsTouched = true;
                        }
                        else
                        {
                            // A run ending at i covers i - m to i - 1, so its middle is i - 1 -
                            // m/2; e.g. points 3 to 6 touching (m = 4) end at i = 7 and give point
                            // 4. Only a strictly longer run replaces the result, so the first of
                            // equal runs wins.
                            if (mesurment > max)
                            {
                                max = mesurment;
                                lReturnValue = mPerimeter[i - 1 - (max / 2)];
                            }
                            mesurment = 0;
                        }
                    }
                    else
                    {
                        if (mesurment > max)
                        {
                            max = mesurment;
                            lReturnValue = mPerimeter[i - 1 - (max / 2)];
                        }

                        mesurment = 0;
                    }
                }

                // A run still open at the end of the list is scored here, as the loop would at
                // i = Count.
                if (mesurment > max)
                {
                    max = mesurment;
                    lReturnValue = mPerimeter[mPerimeter.Count - 1 - (max / 2)];
                }

                ((Bitmap)obstacle.mMask).UnlockBits(lData);
            }
            else
            {
                obstacle.mIsUnder = false;
            }


            // mIsTouched was set by any black point above and is cleared when no point is
            // returned.
            if (lReturnValue.Equals(new Vector2D(-1, -1)))
            {
                obstacle.mIsTouched = false;
            }

            return lReturnValue;
        }

        /**
         * Calculate the rebound parameters. Must be called if GetCollisionPoint returned a non "null" value.
         * 
         * @param colPoint : The situation of the collision point returned by GetCollisionPoint
         * @param obstacle : The colliding obstacle
         * 
         */
        public void CalculateRebound(Vector2D colPoint, Obstacle obstacle)
        {
            // lVector points from the ball's centre toward the contact point, into the obstacle;
            // each ratio below is the projection onto it and is positive when moving or pushing
            // inward.
            Vector2D lVector = colPoint - mCenter;

			double lRatio;

            lRatio = (mAcceleration.X * lVector.X + mAcceleration.Y * lVector.Y) / (lVector.X * lVector.X + lVector.Y * lVector.Y);

            // Removes only the inward part of the acceleration, so forces cannot press the ball
            // further in.
            if (lRatio > 0) mAcceleration = mAcceleration - lRatio * lVector;

            lRatio = (mSpeed.X * lVector.X + mSpeed.Y * lVector.Y) / (lVector.X * lVector.X + lVector.Y * lVector.Y);

            // The first rebound of a step removes 1.5 times mReboundFactor of the inward speed,
            // e.g. lVector (4,0), speed (2,0), factor 1: ratio 0.5, subtracting (2,0) and then
            // (1,0) leaves (-1,0). Ratios of 0.01 or less skip the extra half.
            if (lRatio > 0)
            {
                if (!mAlreadyBounded)
                {
                    Vector2D lSpeedToSub = obstacle.mReboundFactor * lRatio * lVector;

                    mSpeed = mSpeed - lSpeedToSub;

                    if (lRatio > 0.01)
                    {
                        mSpeed = mSpeed - 0.5 * lSpeedToSub;
                    }

                    mAlreadyBounded = true;
                }
                else
                {
                    // Further contacts in the same step only cancel the inward speed, without
                    // bouncing.
                    mSpeed = mSpeed - 1 * lRatio * lVector;
                }
            }

            //Case where the GO is against a moving GO
            if (obstacle.mIsMoving)
            {
                //Project the speed of the other GO (obstacle.mSpeedVector) on the vector lVector
                double lProjection = (obstacle.mSpeedVector.X * lVector.X + obstacle.mSpeedVector.Y * lVector.Y) / (lVector.X * lVector.X + lVector.Y * lVector.Y);

                //Apply this speed
                mSpeed = mSpeed + (lProjection * lVector);
            }
        }

        /// <summary>
        /// After this, mImage and mAnims are null and the ball cannot be updated or drawn.
        /// </summary>
        public void Dispose()
        {
            mImage.Dispose();
            mImage = null;
            foreach (List<Image> anim in mAnims)
            {
                foreach (Image img in anim)
                {
                    img.Dispose();
                }
                anim.Clear();
            }
            mAnims.Clear();
            mAnims = null;
        }

        #region attributes
        /// <summary>
        /// Its Width and Height give the box used by the collision and ejection tests.
        /// </summary>
        public Image mImage;
        public List<List<Image>> mAnims;

        /// <summary>
        /// mCurrentAnim indexes mAnims, or is -1 for none; mCurrentFrame counts Updates while an
        /// animation plays.
        /// </summary>
        public int mCurrentFrame;
        public int mCurrentAnim;

        public int mWinAnim;

        public bool mIsDead;

        public Vector2D mPosition;
        public Vector2D mLastPosition;
        public Vector2D mSpeed;
        public Vector2D mAcceleration;
        /// <summary>
        /// Ball-local pixel points, with the first half repeated at the end by Level.Init.
        /// </summary>
        private List<Vector2D> mPerimeter;
        public Vector2D mCenter;

        public List<Point> mAnimOffset;

        public float mAnimTimer;

        /// <summary>
        /// mAlreadyBounded: a bounce already happened this step; mIsTouchingReboundObstacle:
        /// contact on the last step; mBoueSoundPlaying: the ground or wood LS_PHYSICS sound is on.
        /// </summary>
        bool mAlreadyBounded;
        bool mIsTouchingReboundObstacle;
        bool mBoueSoundPlaying;
        #endregion
    }
}
