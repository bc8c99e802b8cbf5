/*
 * Plays the levels of the current world in turn. Init loads level 1 of Program.gCurrentWorld into
 * the static Level and starts a chronometer counting up from 0:00 over the whole world. A level
 * waits in GS_STARTER, showing its picture and tips, until a tap starts play. In GS_GAME each
 * Update moves the obstacles, the waves and the ball; a death plays the ball's death animation and
 * restarts the level, and the finish plays the win animation, keeps the record in Save.param and
 * opens the next level, or the menu after the last one. Every frame is drawn into the buffer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;

using SmartGame;

namespace Balls
{
    public class InGameScreen : SGScreen
    {
        /// <summary>
        /// The names that the level files and Save.param use, indexed by (int)World.
        /// </summary>
        private static readonly string[] mWorldNames = { "Wood", "Ice", "Ground" };

        GameState mGameState;
        Chronometer mChronometer;
        int mCurrentLevel;
        ParamFile mLevelParams;
        Font mTextFont;
        Point mTipsPos;
        ImageAttributes mImageAttributes;
        bool mIsPressedOnStarter;

        public InGameScreen()
            : base()
        {
        }

        public override void Init()
        {
            mBufferImage = new Bitmap(SGGlobals.gScreenSize.Width, SGGlobals.gScreenSize.Height);

            ParamFile lParams = new ParamFile(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Balls.Ressources.GameScreen.GameScreen.param"));
            mChronometer = new Chronometer(lParams.GetInt("ChronoPosX"), lParams.GetInt("ChronoPosY"));
            mChronometer.Init(0, 0, false);
            mTipsPos = new Point(lParams.GetInt("TipsPosX"), lParams.GetInt("TipsPosY"));
            mTextFont = SGTools.CreateRotatedFont("SF Minced Meat Ccedilla", lParams.GetInt("FontSize"), 270);

            // Pure green is the transparent colour, as in Level.Init.
            mImageAttributes = new ImageAttributes();
            mImageAttributes.SetColorKey(Color.FromArgb(0, 255, 0), Color.FromArgb(0, 255, 0));

            LoadLevel(1);
        }

        /// <summary>
        /// Level n of a world is Balls.Ressources.GameScreen.(World).Level(n).param.
        /// </summary>
        private void LoadLevel(int level)
        {
            mCurrentLevel = level;
            mLevelParams = new ParamFile(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Balls.Ressources.GameScreen." + mWorldNames[(int)Program.gCurrentWorld] + ".Level" + level + ".param"));
            Level.Init(mLevelParams);
            mGameState = GameState.GS_STARTER;
            RefreashTotalScreen();
        }

        private void DrawImage(Graphics g, Image image, double x, double y)
        {
            Rectangle lRect = new Rectangle((int)x, (int)y, image.Width, image.Height);
            g.DrawImage(image, lRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, mImageAttributes);
        }

        public override void RefreashTotalScreen()
        {
            using (Graphics lScreenDC = Graphics.FromImage(mBufferImage))
            {
                Brush lBrush = new SolidBrush(Color.FromArgb(255, 255, 255));

                if (mGameState == GameState.GS_STARTER)
                {
                    lScreenDC.DrawImage(Level.LevelImg, 0, 0);
                    SGTools.DrawRotatedString(lScreenDC, Level.Tips, mTextFont, lBrush, mTipsPos);
                }
                else
                {
                    lScreenDC.DrawImage(Level.BackImage, 0, 0);

                    foreach (Obstacle lObstacle in Level.Obstacles.OrderBy(o => o.mZPos))
                    {
                        DrawImage(lScreenDC, lObstacle.mImages[lObstacle.mCurrentFrame], lObstacle.mPosition.X, lObstacle.mPosition.Y);
                    }

                    Ball lBall = Level.Ball;
                    if (lBall.mCurrentAnim >= 0)
                    {
                        Point lOffset = lBall.mAnimOffset[lBall.mCurrentAnim];
                        DrawImage(lScreenDC, lBall.mAnims[lBall.mCurrentAnim][lBall.mCurrentFrame], lBall.mPosition.X + lOffset.X, lBall.mPosition.Y + lOffset.Y);
                    }
                    else
                    {
                        DrawImage(lScreenDC, lBall.mImage, lBall.mPosition.X, lBall.mPosition.Y);
                    }

                    // What the ball passes under is drawn over it.
                    foreach (Obstacle lObstacle in Level.Obstacles)
                    {
                        if (lObstacle.mIsUnder && lObstacle.mOverImage != null)
                        {
                            DrawImage(lScreenDC, lObstacle.mOverImage, lObstacle.mPosition.X, lObstacle.mPosition.Y);
                        }
                    }

                    foreach (Wave lWave in Level.Waves)
                    {
                        using (Pen lPen = new Pen(lWave.mColor))
                        {
                            lScreenDC.DrawEllipse(lPen, (float)(lWave.mPosition.X - lWave.mRay), (float)(lWave.mPosition.Y - lWave.mRay), 2 * lWave.mRay, 2 * lWave.mRay);
                        }
                    }
                }

                if (mChronometer.mTimeStr != null)
                {
                    SGTools.DrawRotatedString(lScreenDC, mChronometer.mTimeStr, mTextFont, lBrush, mChronometer.Position);
                }
            }
        }

        public override void Update()
        {
            Ball lBall = Level.Ball;

            switch (mGameState)
            {
                case GameState.GS_GAME:
                    foreach (Obstacle lObstacle in Level.Obstacles)
                    {
                        lObstacle.Update();
                    }
                    Level.Waves.Update(Level.MousePos);
                    lBall.Update();
                    mChronometer.Update();

                    if (lBall.mIsDead)
                    {
                        mGameState = GameState.GS_LOOSE;
                    }
                    else
                    {
                        foreach (Obstacle lObstacle in Level.Obstacles)
                        {
                            if (lObstacle.mType == ObstacleType.OT_FINISH && !lBall.GetCollisionPoint(lObstacle).Equals(new Vector2D(-1, -1)))
                            {
                                lBall.mCurrentAnim = lBall.mWinAnim;
                                lBall.mCurrentFrame = 0;
                                mGameState = GameState.GS_WIN;
                            }
                        }
                    }

                    if (mGameState != GameState.GS_GAME)
                    {
                        mChronometer.Stop();
                        StopSound(LevelSound.LS_MOVING);
                    }
                    break;

                case GameState.GS_LOOSE:
                    // Ball.Update only moves the animation on; it has shown its last frame once
                    // the counter passes it.
                    lBall.Update();
                    if (lBall.mCurrentFrame >= lBall.mAnims[lBall.mCurrentAnim].Count)
                    {
                        Level.Reinit(mLevelParams);
                        mGameState = GameState.GS_STARTER;
                    }
                    break;

                case GameState.GS_WIN:
                    lBall.Update();
                    if (lBall.mCurrentFrame >= lBall.mAnims[lBall.mCurrentAnim].Count)
                    {
                        SaveRecord();
                        if (mCurrentLevel < Program.gNbLevelsByWorld[(int)Program.gCurrentWorld])
                        {
                            Level.Dispose();
                            LoadLevel(mCurrentLevel + 1);
                        }
                        else
                        {
                            // Disposes this screen, and Level with it.
                            SGGlobals.ChangeScreen(SGGlobals.gCurrentForm.mScreens[(int)GameScreen.GS_MENU]);
                            return;
                        }
                    }
                    break;
            }

            RefreashTotalScreen();
        }

        /// <summary>
        /// Keeps the level reached and the time in Save.param, beside the program, when the level
        /// is above the saved one.
        /// </summary>
        private void SaveRecord()
        {
            string lApplicationDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            if (!lApplicationDirectory.EndsWith("\\")) lApplicationDirectory += "\\";

            ParamFile lSaveFile = new ParamFile(lApplicationDirectory + "Save.param", false);
            string lWorld = mWorldNames[(int)Program.gCurrentWorld];
            if (mCurrentLevel > lSaveFile.GetInt(lWorld + "Level"))
            {
                lSaveFile.SetInt(lWorld + "Level", mCurrentLevel);
                lSaveFile.SetInt(lWorld + "Min", mChronometer.mTime.Minutes);
                lSaveFile.SetInt(lWorld + "Sec", mChronometer.mTime.Seconds);
                lSaveFile.WriteFile(lApplicationDirectory + "Save.param");
            }
        }

        private void StopSound(LevelSound sound)
        {
            if (Level.Sounds[(int)sound] != null)
            {
                Level.Sounds[(int)sound].Stop();
            }
        }

        public override void Dispose()
        {
            mChronometer.Stop();
            for (int i = 0; i < (int)LevelSound.NB_SOUNDS; i++)
            {
                StopSound((LevelSound)i);
            }
            Level.Dispose();
            mTextFont.Dispose();
            mBufferImage.Dispose();
        }

        public void OnMouseDownOrMove(Point MousePos)
        {
            if (mGameState == GameState.GS_GAME)
            {
                Level.MousePos = new Vector2D(MousePos.X, MousePos.Y);
            }
        }

        public override void OnMouseDown(Point MousePos)
        {
            mIsPressedOnStarter = mGameState == GameState.GS_STARTER;
            OnMouseDownOrMove(MousePos);
        }

        public override void OnMouseMove(Point MousePos)
        {
            OnMouseDownOrMove(MousePos);
        }

        /// <summary>
        /// A release means no touch; in GS_STARTER, after a press there, it is the tap that starts
        /// play.
        /// </summary>
        public override void OnMouseUp(Point MousePos)
        {
            Level.MousePos = Vector2D.Zero;

            if (mGameState == GameState.GS_STARTER && mIsPressedOnStarter)
            {
                mGameState = GameState.GS_GAME;
                mChronometer.Start();
                if (Level.Sounds[(int)LevelSound.LS_MOVING] != null && Level.Obstacles.Exists(o => o.mIsMoving))
                {
                    Level.Sounds[(int)LevelSound.LS_MOVING].PlayLooping();
                }
            }
        }
    }
}
