/*
 * Tests the physics and timing parts on their own rather than through InGameScreen. Ball and
 * Obstacle are built from plain colour bitmaps, with the black pixels of a mask counting as solid,
 * and are driven by direct calls. EmptyLevel loads ground level 1 so that its sounds and the
 * static Level are in place. It then clears the obstacles and zeroes friction and attraction, so
 * each test sets only the forces it checks. The cases cover the wave push, the collision point
 * along the ball's perimeter, rebounds, world drag, mud and ice ejection, obstacle animation and
 * motion, wave growth, and the chronometer.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using SmartGame;
using Xunit;

namespace Balls.Tests
{
    public class PhysicsRulesTests
    {
        static Bitmap Image(int width, int height, Color colour)
        {
            Bitmap lImage = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(lImage)) g.Clear(colour);
            return lImage;
        }

        static Ball MakeBall(Vector2D position, int size, params Vector2D[] perimeter)
        {
            // Perimeter points are relative to the ball's position, as the collision test shows
            // when it moves the ball; the ball has no animations.
            return new Ball(Image(size, size, Color.White), position, new List<Vector2D>(perimeter), new Vector2D(size / 2, size / 2), new List<List<Image>>(), new List<Point>(), 0);
        }

        static Obstacle MakeObstacle(ObstacleType type, AnimType anim, int images, Bitmap mask)
        {
            List<Image> lImages = new List<Image>();
            for (int i = 0; i < images; i++) lImages.Add(Image(mask.Width, mask.Height, Color.Gray));
            // Each obstacle starts at the origin and stays still unless a test sets mIsMoving.
            return new Obstacle(lImages, mask, Vector2D.Zero, false, anim, type, Vector2D.Zero, null);
        }

        /// <summary>
        /// Loads the shipped ground level 1, for its sounds, with no obstacle, drag or attraction.
        /// </summary>
        static void EmptyLevel(World world)
        {
            Game.Start("");
            Level.Init(new ParamFile(typeof(Program).Assembly.GetManifestResourceStream("Balls.Ressources.GameScreen.Ground.Level1.param")));
            Level.Obstacles.Clear();
            Level.World = world;
            Level.WorldFrictionsCoef = 0;
            Level.WorldAttraction = 0;
        }

        [Fact]
        public void WavePushIsStrengthLongAlongTheLineFromTheTouch()
        {
            EmptyLevel(World.W_WOOD);
            Ball lBall = MakeBall(new Vector2D(100, 100), 10, new Vector2D(0, 0));
            // The touch at (70, 60) lies 30 and 40 from the ball at (100, 100), a distance of 50.
            // With the last Waves argument at 1, the push is that direction at length 1, (0.6,
            // 0.8), pointing away from the touch.
            Level.Waves = new Waves(4, 4, 40, 12, Color.Black, Color.White, 1.0f);
            Level.MousePos = new Vector2D(70, 60);
            Game.Updates(1, lBall.Update);
            Assert.Equal(0.6, lBall.mAcceleration.X, 6);
            Assert.Equal(0.8, lBall.mAcceleration.Y, 6);
        }

        [Fact]
        public void CollisionPointIsTheMiddleOfTheLongestRunOnBlack()
        {
            // Columns 5 to 9 of the mask are solid.
            Bitmap lMask = Image(10, 10, Color.White);
            using (Graphics g = Graphics.FromImage(lMask)) g.FillRectangle(Brushes.Black, 5, 0, 5, 10);
            Obstacle lObstacle = MakeObstacle(ObstacleType.OT_REBOUND, AnimType.AT_NONE, 1, lMask);

            // The points in order are (5,0) solid, (0,0) clear, then 7, 8 and 9 solid, then (0,0).
            // This gives the runs on black {5} and {7,8,9}, and the middle of the longer run is
            // (8,0).
            Ball lBall = MakeBall(Vector2D.Zero, 10, new Vector2D(5, 0), new Vector2D(0, 0), new Vector2D(7, 0), new Vector2D(8, 0), new Vector2D(9, 0), new Vector2D(0, 0));
            Assert.Equal(new Vector2D(8, 0), lBall.GetCollisionPoint(lObstacle));
            Assert.True(lObstacle.mIsTouched && lObstacle.mIsUnder);

            // A run still open at the end of the list
            lBall = MakeBall(Vector2D.Zero, 10, new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(2, 0), new Vector2D(3, 0), new Vector2D(6, 0), new Vector2D(7, 0));
            // The run {6,7} is still open when the list ends and is counted; for these two points
            // the result is the first, (6,0).
            Assert.Equal(new Vector2D(6, 0), lBall.GetCollisionPoint(lObstacle));

            lBall = MakeBall(Vector2D.Zero, 10, new Vector2D(0, 0), new Vector2D(1, 0));
            // With no point on black the result is (-1, -1), the value InGameScreen compares
            // against for no contact, and mIsTouched is cleared.
            Assert.Equal(new Vector2D(-1, -1), lBall.GetCollisionPoint(lObstacle));
            Assert.False(lObstacle.mIsTouched);
            // mIsUnder follows where the ball lies: at (50, 50) it is off the 10-pixel mask and
            // the flag turns false.
            lBall.mPosition = new Vector2D(50, 50);
            lBall.GetCollisionPoint(lObstacle);
            Assert.False(lObstacle.mIsUnder);
        }

        [Fact]
        public void ReboundBouncesByItsFactorOnceAStepAndCarriesAMovingObstacle()
        {
            Obstacle lWall = MakeObstacle(ObstacleType.OT_REBOUND, AnimType.AT_NONE, 1, Image(10, 10, Color.Black));
            Vector2D lContact = new Vector2D(0, 10);

            Ball lBall = MakeBall(Vector2D.Zero, 20);
            lBall.mSpeed = new Vector2D(-4, 0);
            lBall.mAcceleration = new Vector2D(-1, 1);
            // The contact is at (0, 10) with speed (-4, 0). The bounce gives (2, 0), and the
            // acceleration's X toward the wall is dropped, leaving (0, 1).
            lBall.CalculateRebound(lContact, lWall);
            Assert.Equal(new Vector2D(2, 0), lBall.mSpeed);
            Assert.Equal(new Vector2D(0, 1), lBall.mAcceleration);
            lBall.mSpeed = new Vector2D(-4, 0);
            // A second rebound before the ball moves leaves the speed at zero, so a contact
            // bounces only once per step.
            lBall.CalculateRebound(lContact, lWall);
            Assert.Equal(Vector2D.Zero, lBall.mSpeed);

            lWall.mReboundFactor = 1.5f;
            lBall = MakeBall(Vector2D.Zero, 20);
            lBall.mSpeed = new Vector2D(-4, 0);
            // A larger mReboundFactor gives a stronger bounce: 5 from the same speed of -4.
            lBall.CalculateRebound(lContact, lWall);
            Assert.Equal(5, lBall.mSpeed.X, 6);

            lWall.mIsMoving = true;
            lWall.mSpeedVector = new Vector2D(2, 3);
            lBall = MakeBall(Vector2D.Zero, 20);
            // A moving wall carries a ball at rest: it takes the wall's X speed of 2, while its Y
            // stays 0.
            lBall.CalculateRebound(lContact, lWall);
            Assert.Equal(2, lBall.mSpeed.X, 6);
            Assert.Equal(0, lBall.mSpeed.Y, 6);
        }

        [Fact]
        public void WorldAndMudDragAndIceEjection()
        {
            EmptyLevel(World.W_GROUND);
            Level.WorldFrictionsCoef = 0.1f;
            Level.WorldAttraction = 0.25f;
            Ball lBall = MakeBall(new Vector2D(100, 100), 10);
            lBall.mSpeed = new Vector2D(-5, 0);
            // Drag opposes the leftward speed of -5, which gives a positive X acceleration of 0.25
            // with these coefficients.
            lBall.CalculateLevelPhysicsImpact();
            Assert.Equal(0.25, lBall.mAcceleration.X, 5);

            Obstacle lPhysics = MakeObstacle(ObstacleType.OT_PHYSICS, AnimType.AT_NONE, 1, Image(40, 40, Color.Black));
            lPhysics.mFrictionCoef = 0.5f;
            Level.Obstacles.Add(lPhysics);
            // At (15, 15) both perimeter points lie in the black 40-pixel mask. A mud coefficient
            // of 0.5 on speed (0, 4) gives (0, -2), half the speed and against it.
            lBall = MakeBall(new Vector2D(15, 15), 10, new Vector2D(0, 5), new Vector2D(9, 5));
            lBall.mSpeed = new Vector2D(0, 4);
            Game.Updates(1, lBall.CalculatePhysicsObjectsImpact);
            Assert.Equal(new Vector2D(0, -2), lBall.mAcceleration);

            // On ice the same obstacle pulls the ball in, then throws it out once it lies inside.
            Level.World = World.W_ICE;
            lPhysics.mAspiration = 0.5f;
            lPhysics.mRejectSpeed = new Vector2D(3, 4);
            lBall = MakeBall(new Vector2D(35, 15), 10, new Vector2D(0, 5), new Vector2D(9, 5));
            // At (35, 15) the ball is in the mask and pulled left by mAspiration 0.5.
            Game.Updates(1, lBall.CalculatePhysicsObjectsImpact);
            Assert.Equal(new Vector2D(-0.5, 0), lBall.mAcceleration);

            // At (12, 17) the ball lies inside the mask, so it is put at (15, 15) with
            // mRejectSpeed (3, 4). mIsRejecting then stops the pull on the next call, leaving the
            // acceleration at zero.
            lBall.mPosition = new Vector2D(12, 17);
            Game.Updates(1, lBall.CalculatePhysicsObjectsImpact);
            Assert.Equal(new Vector2D(15, 15), lBall.mPosition);
            Assert.Equal(new Vector2D(3, 4), lBall.mSpeed);
            Assert.True(lPhysics.mIsRejecting);
            lBall.mAcceleration = Vector2D.Zero;
            Game.Updates(1, lBall.CalculatePhysicsObjectsImpact);
            Assert.Equal(Vector2D.Zero, lBall.mAcceleration);
        }

        [Fact]
        public void ObstacleAnimationKindsAndMovement()
        {
            Obstacle lLoop = MakeObstacle(ObstacleType.OT_FINISH, AnimType.AT_LOOP, 2, Image(4, 4, Color.Black));
            Obstacle lOnce = MakeObstacle(ObstacleType.OT_DEATH, AnimType.AT_ON_COLLIDE_NO_RESET, 2, Image(4, 4, Color.Black));
            Obstacle lReset = MakeObstacle(ObstacleType.OT_REBOUND, AnimType.AT_ON_COLLIDE_RESET, 2, Image(4, 4, Color.Black));
            Obstacle lNone = MakeObstacle(ObstacleType.OT_REBOUND, AnimType.AT_NONE, 2, Image(4, 4, Color.Black));
            string lFrames = "";
            // The looping obstacle advances without contact; the other three are marked touched
            // before any update.
            lOnce.mIsTouched = lReset.mIsTouched = lNone.mIsTouched = true;
            for (int i = 0; i < 3; i++)
            {
                foreach (Obstacle o in new[] { lLoop, lOnce, lReset, lNone })
                {
                    o.Update();
                    lFrames += o.mCurrentFrame;
                }
                lFrames += ";";
            }
            // The digits in each group are loop, once, reset and none. Loop goes 1, 0, 1, the
            // no-reset one reaches frame 1 and stays there, the reset one goes 1, 0, 1, and
            // AT_NONE stays at 0.
            Assert.Equal("1110;0100;1110;", lFrames);

            Obstacle lMoving = MakeObstacle(ObstacleType.OT_DEATH, AnimType.AT_NONE, 1, Image(4, 4, Color.Black));
            lMoving.mIsMoving = true;
            // Moving from (0,0) toward (10,0) at speed 4, the obstacle is at (4,0) after one
            // update and back at the origin after three.
            lMoving.InitMovement(Vector2D.Zero, new Vector2D(10, 0), 4);
            lMoving.Update();
            Assert.Equal(new Vector2D(4, 0), lMoving.mPosition);
            lMoving.Update();
            lMoving.Update();
            Assert.Equal(Vector2D.Zero, lMoving.mPosition);
        }

        [Fact]
        public void WavesGrowBlendLaunchAndAreRemoved()
        {
            Waves lWaves = new Waves(5, 0, 20, 10, Color.Black, Color.FromArgb(200, 100, 0), 1);
            Vector2D lTouch = new Vector2D(1, 1);
            // With no touch no wave is made. Two touched updates give a wave of ray 5 coloured a
            // quarter of (200, 100, 0), that is (50, 25, 0), and a third adds a second wave.
            // Without touch the first wave grows to 20 and is removed on the next update, leaving
            // the other at 15.
            lWaves.Update(Vector2D.Zero);
            Assert.Empty(lWaves);
            lWaves.Update(lTouch);
            lWaves.Update(lTouch);
            Assert.Equal(5, lWaves[0].mRay);
            Assert.Equal(Color.FromArgb(50, 25, 0), lWaves[0].mColor);
            lWaves.Update(lTouch);
            Assert.Equal(2, lWaves.Count);
            lWaves.Update(Vector2D.Zero);
            lWaves.Update(Vector2D.Zero);
            Assert.Equal(2, lWaves.Count);
            Assert.Equal(20, lWaves[0].mRay);
            lWaves.Update(Vector2D.Zero);
            Assert.Single(lWaves);
            Assert.Equal(15, lWaves[0].mRay);

            // A max ray that the steps do not land on exactly is still reached, so the wave ends.
            Waves lUneven = new Waves(3, 0, 10, 10, Color.Black, Color.White, 1);
            // Steps of 3 pass 9 and then go beyond 10, and the wave is gone within five updates.
            lUneven.Update(lTouch);
            for (int i = 0; i < 5; i++)
            {
                lUneven.Update(Vector2D.Zero);
            }
            Assert.Empty(lUneven);
        }

        [Fact]
        public void ChronometerCountsUpAndDown()
        {
            Chronometer lChrono = new Chronometer(0, 0);
            // Init(0, 0, false) counts up from 0:00, and Update returns false until Start is
            // called.
            lChrono.Init(0, 0, false);
            Assert.False(lChrono.Update());
            lChrono.Start();
            Thread.Sleep(1100);
            Assert.True(lChrono.Update());
            Assert.Equal("00:01", lChrono.mTimeStr);

            // Counting down from one second, the time ends at or below zero, and Update returns
            // true once and then false.
            lChrono.Init(0, 1, true);
            lChrono.Start();
            Thread.Sleep(1100);
            Assert.True(lChrono.Update());
            Assert.True(lChrono.mTime.TotalSeconds <= 0);
            Assert.False(lChrono.Update());
        }
    }
}
