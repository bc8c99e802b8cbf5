/*
 * Holds one obstacle's frame images, mask, physics coefficients and touch state. Update plays a
 * frame animation whose behaviour depends on AnimType and moves the obstacle toward mEndPos by
 * mSpeed per call. The obstacle jumps back to mStartPos when a step no longer brings it closer. A
 * moving obstacle needs InitMovement before its first Update, or its path and speed stay at their
 * defaults. Dispose releases the frame images and the mask.
 */
using System;
using System.Collections.Generic;
using SmartGame;
using System.Drawing;

namespace Balls
{
    public class Obstacle
    {
        public List<Image> mImages;
        public Image mMask;
        public Vector2D mPosition;
        public Vector2D mLastPosition;
        public Vector2D mMaskRelativePosition;
        public float mReboundFactor;
        public ObstacleType mType;
        public bool mIsTouched;
        public bool mIsUnder;
        public Image mOverImage;
        public int mZPos;
        public float mFrictionCoef;
        public float mAspiration;
        public Vector2D mRejectSpeed;
        public bool mIsRejecting;

        // Anim
        public AnimType mAnimType;
        public bool mIsPlayingAnim;
        public int mCurrentFrame;
        public int mLastFrame;
        public int mBallAnim;

        // Movement
        public bool mIsMoving;
        public Vector2D mStartPos;
        public Vector2D mEndPos;
        public float mSpeed;
        public Vector2D mSpeedVector;

        /// <summary>
        /// Sets neutral defaults: rebound 1, no friction, aspiration or rejection. Only a looping
        /// animation starts playing at once.
        /// </summary>
        public Obstacle(List<Image> imageList, Image mask, Vector2D position, bool movement, AnimType animType, ObstacleType obstacleType, Vector2D maskPos, Image overImage)
        {
            mImages = imageList;
            mMask = mask;
            mPosition = position;
            mLastPosition = position;
            mIsMoving = movement;

            // Animation
            mAnimType = animType;
            if (mAnimType == AnimType.AT_LOOP)
            {
                mIsPlayingAnim = true;
            }
            else
            {
                mIsPlayingAnim = false;
            }
            mCurrentFrame = 0;
            mLastFrame = 0;

            // Type
            mType = obstacleType;
            
            // Rebound factor
            mReboundFactor = 1.0f;

            // Masks
            mMaskRelativePosition = maskPos;

            // Movemement
            mSpeedVector = Vector2D.Zero;

            // Touch
            mIsTouched = false;

            //Over Image
            mOverImage = overImage;

            // Friction
            mFrictionCoef = 0;

            // Aspiration
            mAspiration = 0;

            // Rejection
            mRejectSpeed = Vector2D.Zero;
            mIsRejecting = false;

            // ZPos
            mZPos = 0;
        }

        /// <summary>
        /// Sets the path and step length that Update uses only when mIsMoving is true.
        /// </summary>
        public void InitMovement(Vector2D startPos, Vector2D endPos, float speed)
        {
            mSpeed = speed;
            mStartPos = startPos;
            mEndPos = endPos;
        }

        public void Update()
        {
            if (mIsTouched)
            {
                // A no-reset animation restarts only from frame 0, and it rests on its last frame
                // afterwards, so it plays once. A reset animation restarts on every touched
                // update.
                if ((mAnimType == AnimType.AT_ON_COLLIDE_NO_RESET && mCurrentFrame == 0) || (mAnimType == AnimType.AT_ON_COLLIDE_RESET))
                { 
                    mIsPlayingAnim = true; 
                }
            }

            if (mIsPlayingAnim)
            {
                ++mCurrentFrame;
                // With 4 images, the frame reaches 4: a loop goes back to 0, and other types stop.
                // No-reset holds frame 3, while reset returns to 0.
                if (mCurrentFrame >= mImages.Count)
                {
                    if (mAnimType == AnimType.AT_LOOP)
                    {
                        mCurrentFrame = 0;
                    }
                    else
                    {
                        mIsPlayingAnim = false;
                        mCurrentFrame = mImages.Count - 1;

                        if (mAnimType == AnimType.AT_ON_COLLIDE_RESET)
                        {
                            mCurrentFrame = 0;
                        }
                    }
                }
            }

            if (mIsMoving)
            {
                // The direction to the end point is scaled to length mSpeed: position (0,0), end
                // (10,0) and speed 4 give (4,0).
                mSpeedVector = mEndPos - mPosition;
                if ( !mSpeedVector.Equals(Vector2D.Zero) )
                {
                    mSpeedVector = (mSpeed / mSpeedVector.Norm()) * mSpeedVector;
                }
                // If the step does not shorten the distance to the end, the obstacle jumps back to
                // the start. At x=8 with end 10 and speed 4, 2-|−2| = 0, so it resets. At the end
                // point itself, the vector is zero, 0-0 ≤ 0, so it also resets.
                if ((mEndPos - mPosition).Norm() - (mEndPos - mPosition - mSpeedVector).Norm() <= 0)
                {
                    mPosition = mStartPos;
                }
                else
                {
                    mPosition += mSpeedVector;
                }
            }
        }

        /// <summary>
        /// Restarts the animation from frame 0 whatever its type.
        /// </summary>
        public void StartAnim()
        {
            mCurrentFrame = 0;
            mIsPlayingAnim = true;
        }

        /// <summary>
        /// Frees the frame images and the mask and sets them to null. Update reads mImages, so the
        /// obstacle must not be updated afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach (Image i in mImages)
            {
                i.Dispose();
            }
            mImages.Clear();
            mImages = null;
            mMask.Dispose();
            mMask = null;
        }
    }
}
