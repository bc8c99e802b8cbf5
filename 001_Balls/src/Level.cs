/*
 * Holds the level in play as static state that Ball reads every frame: world type, ball,
 * obstacles, wave settings, images and sounds. Init builds all of it from a level parameter file
 * plus one parameter file per obstacle and one for the ball, all embedded resources under the
 * level's RessourcesPath. Reinit puts the ball back at its start for a retry without reloading
 * anything. Dispose frees everything and leaves Obstacles null, so Init must run again before the
 * ball is updated. The touch point is shared through MousePos, where Vector2D.Zero means no touch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using SmartGame;
using System.Drawing.Imaging;
using System.Media;


namespace Balls
{
    /// <summary>
    /// Slots of the Sounds array; NB_SOUNDS is the count used to size it, not a sound.
    /// </summary>
    public enum LevelSound { LS_ECLATE, LS_REBOUND, LS_BIG_REBOUND, LS_TROU, LS_PHYSICS, LS_MOVING, NB_SOUNDS }

    static class Level
    {
        /// <summary>
        /// Decides which physics parameters, ball start speed and sounds Init loads, and how Ball
        /// reacts to physics obstacles.
        /// </summary>
        public static World World;

        public static Ball Ball;
        public static List<Obstacle> Obstacles;

        public static Waves Waves;

        /// <summary>
        /// LevelImg gets the obstacles' first frames painted in; BackImage stays the plain
        /// background.
        /// </summary>
        public static Image LevelImg;
        public static Image BackImage;



        public static Vector2D MousePos;
        public static string Tips;

        /// <summary>
        /// Drag proportional to the ball's speed, and a constant amount subtracted from X
        /// acceleration each step; see Ball.CalculateLevelPhysicsImpact.
        /// </summary>
        public static float WorldFrictionsCoef;
        public static float WorldAttraction;

        /// <summary>
        /// Static and shared between levels; Init fills only the slots its world uses and Dispose
        /// nulls every slot.
        /// </summary>
        public static SoundPlayer[] Sounds = new SoundPlayer[(int)LevelSound.NB_SOUNDS];

        public static void Init(ParamFile paramFile)
        {
            Assembly lAssembly = Assembly.GetExecutingAssembly();

            string lStringRessourcesPath = paramFile.GetString(@"RessourcesPath");

            // The same resource is loaded twice into two separate bitmaps: obstacles are painted
            // onto LevelImg below, BackImage is left untouched.
            LevelImg = new Bitmap(lAssembly.GetManifestResourceStream(lStringRessourcesPath + paramFile.GetString(@"BackImage")));
            BackImage = new Bitmap(lAssembly.GetManifestResourceStream(lStringRessourcesPath + paramFile.GetString(@"BackImage")));

            string lWorldName = paramFile.GetString(@"World");

            // Any other text leaves World at its previous value, since the field is static.
            if (lWorldName.Equals("Ground"))
                World = World.W_GROUND;
            else if (lWorldName.Equals("Ice"))
                World = World.W_ICE;
            else if (lWorldName.Equals("Wood"))
                World = World.W_WOOD;

            WorldFrictionsCoef = paramFile.GetFloat(@"FrictionCoef");
            WorldAttraction = paramFile.GetFloat(@"Attraction");

            // Stores the localized text found under the key given in the file, not the key itself.
            Tips = SGLoca.GetLocalText(paramFile.GetString(@"Tips"));

            Obstacles = new List<Obstacle>();

            // Obstacles are numbered from 1; number n reads the level keys Obs{n}_Name, _PosX,
            // _PosY, _Move, _ZPos and, for moving ones, _StartX/Y, _EndX/Y and _Speed.
            for (int obj = 1; obj <= paramFile.GetInt(@"NbObstacles"); obj++)
            {
                string lObstacleName = paramFile.GetString(@"Obs" + obj + @"_Name");

                // Each obstacle has a folder named after it with a parameter file of the same
                // name, e.g. name Rock gives RessourcesPath + Rock.Rock.param; its images are
                // looked up in that folder too.
                ParamFile lParamFile = new ParamFile(lAssembly.GetManifestResourceStream(lStringRessourcesPath + lObstacleName + "." + lObstacleName + ".param"));

                List<Image> lImages = new List<Image>();

                // Frames 1 to NbImages in order; frame 0 is the one painted into LevelImg and sets
                // the painted size.
                for (int img = 1; img <= lParamFile.GetInt("NbImages"); img++)
                {
                    string lStringImg = lStringRessourcesPath + lObstacleName + @"." + lParamFile.GetString(@"Image" + img);
                    lImages.Add(new Bitmap(lAssembly.GetManifestResourceStream(lStringImg)));
                }

                // Collision mask, whose black pixels Ball.GetCollisionPoint treats as solid;
                // MaskPosX/Y place it relative to the obstacle's position.
                Image lMask = new Bitmap(lAssembly.GetManifestResourceStream(lStringRessourcesPath + lObstacleName + @"." + lParamFile.GetString(@"Mask")));

                Vector2D lMaskRelativePosition = new Vector2D(lParamFile.GetInt("MaskPosX"), lParamFile.GetInt("MaskPosY"));

                Vector2D lPosition = new Vector2D(paramFile.GetInt("Obs" + obj + "_PosX"), paramFile.GetInt("Obs" + obj + "_PosY"));

                bool lIsMoving;

                // Any non-zero _Move value counts as moving.
                if (paramFile.GetInt("Obs" + obj + "_Move") == 0)
                {
                    lIsMoving = false;
                }
                else
                {
                    lIsMoving = true;
                }

                // File integers follow enum order: 0 rebound, 1 death, 2 physics, 3 finish;
                // AnimType likewise runs from 0 to 3.
                ObstacleType lObstacleType = (ObstacleType)lParamFile.GetInt(@"ObstacleType");
                AnimType lAnimType = (AnimType)lParamFile.GetInt(@"AnimType");

                Image lOverimage = null;

                if (lParamFile.GetInt(@"IsOver") == 1)
                {
                    lOverimage = new Bitmap(lAssembly.GetManifestResourceStream(lStringRessourcesPath + lObstacleName + @"." + lParamFile.GetString(@"OverImage")));
                }

                Obstacle lObstacle = new Obstacle(lImages, lMask, lPosition, lIsMoving, lAnimType, lObstacleType, lMaskRelativePosition, lOverimage);

                Obstacles.Add(lObstacle);

                lObstacle.mZPos = paramFile.GetInt(@"Obs" + obj + @"_ZPos");

                // Only the parameters of the obstacle's type are read; finish obstacles read none
                // here.
                if (lObstacle.mType == ObstacleType.OT_REBOUND)
                {
                    lObstacle.mReboundFactor = lParamFile.GetFloat(@"ReboundFactor");
                }
                else if (lObstacle.mType == ObstacleType.OT_DEATH)
                {
                    if (lParamFile.Contains("BallAnim"))
                    {
                        // BallAnim is 1-based in the file and stored as a 0-based index into the
                        // ball's animations; without it the first animation is used.
                        lObstacle.mBallAnim = lParamFile.GetInt(@"BallAnim") - 1;
                    }
                    else
                    {
                        lObstacle.mBallAnim = 0;
                    }
                }
                else if (lObstacle.mType == ObstacleType.OT_PHYSICS)
                {
                    // Ground physics obstacles brake the ball by friction, ice ones pull it in and
                    // eject it at RejectSpeed; nothing is read here for wood.
                    switch (World)
                    {
                        case World.W_GROUND:
                            lObstacle.mFrictionCoef = lParamFile.GetFloat(@"FrictionCoef");
                            break;
                        case World.W_ICE:
                            lObstacle.mAspiration = lParamFile.GetFloat(@"Aspiration");

                            lObstacle.mRejectSpeed = new Vector2D(lParamFile.GetFloat(@"RejectSpeedX"), lParamFile.GetFloat(@"RejectSpeedY"));

                            break;
                        default:
                            break;
                    }
                }

                if (lObstacle.mIsMoving)
                {
                    Vector2D lStart = new Vector2D(paramFile.GetInt(@"Obs" + obj + "_StartX"), paramFile.GetInt("Obs" + obj + "_StartY"));
                    Vector2D lEnd = new Vector2D(paramFile.GetInt(@"Obs" + obj + "_EndX"), paramFile.GetInt("Obs" + obj + "_EndY"));
                    float lSpeed = paramFile.GetFloat(@"Obs" + obj + "_Speed");

                    lObstacle.InitMovement(lStart, lEnd, lSpeed);
                }

                // Frame 0 is baked into LevelImg at the obstacle's start position, with pure green
                // (0,255,0) as the transparent colour key.
                Rectangle lTargetRectangle = new Rectangle((int)lPosition.X, (int)lPosition.Y, lImages[0].Width, lImages[0].Height);

                using (ImageAttributes lImageAttributes = new ImageAttributes())
                {
                    lImageAttributes.SetColorKey(Color.FromArgb(0, 255, 0), Color.FromArgb(0, 255, 0));

                    using (Graphics lGraphics = Graphics.FromImage(LevelImg))
                        lGraphics.DrawImage(lImages[0], lTargetRectangle, 0, 0, lImages[0].Width, lImages[0].Height, GraphicsUnit.Pixel, lImageAttributes);
                }
            }

            Vector2D lBallPosition = new Vector2D(paramFile.GetInt(@"BallPosX"), paramFile.GetInt(@"BallPosY"));

            string lBallName = paramFile.GetString(@"Ball");
            // The ball's parameter file is named by the level's Ball key and sits directly under
            // RessourcesPath.
            ParamFile lBallParamFile = new ParamFile(lAssembly.GetManifestResourceStream(lStringRessourcesPath + lBallName + @".param"));

            Image lBallImage = new Bitmap(lAssembly.GetManifestResourceStream(lStringRessourcesPath + lBallParamFile.GetString(@"Image")));

            List<Vector2D> lPerimeter = new List<Vector2D>();

            Vector2D lCenter = new Vector2D(lBallParamFile.GetInt("CentreX"), lBallParamFile.GetInt("CentreY"));

            for (int i = 1; i <= lBallParamFile.GetInt(@"NPointsPerimeter"); i++)
            {
                lPerimeter.Add(new Vector2D(lBallParamFile.GetInt("PerimX" + i), lBallParamFile.GetInt("PerimY" + i)));
            }

            // Appends the first half of the perimeter again, so a contact run crossing the start
            // of the list stays contiguous in GetCollisionPoint; e.g. 8 points give a list of 12,
            // where entries 8 to 11 repeat 0 to 3, and 9 points append 4.
            for (int i = 1; i <= lBallParamFile.GetInt(@"NPointsPerimeter") / 2; i++)
            {
                lPerimeter.Add(new Vector2D(lBallParamFile.GetInt("PerimX" + i), lBallParamFile.GetInt("PerimY" + i)));
            }

            // Animation i (1-based in the file) becomes lAnims[i-1], with its draw offset at the
            // same index in lAnimOffsets.
            List<List<Image>> lAnims = new List<List<Image>>();
            List<Point> lAnimOffsets = new List<Point>();

            for (int i = 1; i <= lBallParamFile.GetInt(@"NbAnims"); i++)
            {
                List<Image> lAnim = new List<Image>();

                for (int j = 1; j <= lBallParamFile.GetInt("Anim" + i.ToString() + "NbImg"); j++)
                {
                    lAnim.Add(new Bitmap(lAssembly.GetManifestResourceStream(lStringRessourcesPath + lBallParamFile.GetString(@"Anim" + i + @"Img" + j))));
                }

                lAnims.Add(lAnim);
                lAnimOffsets.Add(new Point(lBallParamFile.GetInt("Anim" + i + "OffsetX"), lBallParamFile.GetInt("Anim" + i + "OffsetY")));
            }

            // Also 1-based in the file and stored 0-based.
            int lWinnAnim = lBallParamFile.GetInt(@"WinAnim") - 1;

            Ball = new Ball(lBallImage, lBallPosition, lPerimeter, lCenter, lAnims, lAnimOffsets, lWinnAnim);

            // Ground and ice start the ball moving left by 5 and 3 units per step; wood keeps the
            // (0,0) set by the Ball constructor.
            if (World == World.W_GROUND)
            {
                Ball.mSpeed = new Vector2D(-5, 0);
            }
            else if (World == World.W_ICE)
            {
                Ball.mSpeed = new Vector2D(-3, 0);
            }

            // The values pass to Waves in the order speed, min ray, max ray, ray for next, which
            // differs from the order they are read here.
            int lWaveSpeed = paramFile.GetInt(@"WaveSpeed");
            int lWaveMaxRay = paramFile.GetInt(@"WaveMaxRay");
            int lWaveMinRay = paramFile.GetInt(@"WaveMinRay");
            int lWaveRayForNext = paramFile.GetInt(@"WaveRayForNext");

            // Each component must lie in 0 to 255, or Color.FromArgb throws.
            Color lStartColor = Color.FromArgb(paramFile.GetInt("WaveStartColorR"), paramFile.GetInt("WaveStartColorG"), paramFile.GetInt("WaveStartColorB"));
            Color lEndColor = Color.FromArgb(paramFile.GetInt("WaveEndColorR"), paramFile.GetInt("WaveEndColorG"), paramFile.GetInt("WaveEndColorB"));

            float lStrength = paramFile.GetFloat(@"WaveStrength");

            Waves = new Waves(lWaveSpeed, lWaveMinRay, lWaveMaxRay, lWaveRayForNext, lStartColor, lEndColor, lStrength);

            string lStringSoundPath = "Balls.Ressources.GameScreen.Sounds.";

            // LS_ECLATE is loaded for every world; the other slots depend on World below.
            Sounds[(int)LevelSound.LS_ECLATE] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "Eclate.wav"));

            switch (World)
            {
                case World.W_GROUND:
                    Sounds[(int)LevelSound.LS_MOVING] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "GD_TondeuseLoop.wav"));
                    Sounds[(int)LevelSound.LS_PHYSICS] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "GD_Boue.wav"));
                    Sounds[(int)LevelSound.LS_REBOUND] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "GD_Rebound.wav"));
                    Sounds[(int)LevelSound.LS_BIG_REBOUND] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "GD_Arrosoir.wav"));

                    break;
                case World.W_ICE:
                    Sounds[(int)LevelSound.LS_MOVING] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "IC_DammeuseLoop.wav"));
                    Sounds[(int)LevelSound.LS_PHYSICS] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "IC_Ejector.wav"));
                    Sounds[(int)LevelSound.LS_REBOUND] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "IC_Rebound.wav"));
                    Sounds[(int)LevelSound.LS_TROU] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "IC_Trou.wav"));
                    break;
                case World.W_WOOD:
                    Sounds[(int)LevelSound.LS_BIG_REBOUND] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "WD_Ressort.wav"));
                    Sounds[(int)LevelSound.LS_REBOUND] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "WD_Rebound.wav"));
                    Sounds[(int)LevelSound.LS_TROU] = new SoundPlayer(lAssembly.GetManifestResourceStream(lStringSoundPath + "WD_Trou.wav"));
                    break;
                default:
                    break;
            }

            // Zero means no touch for Ball.CalculateWavesImpact, so a new level starts with no
            // wave push.
            MousePos = Vector2D.Zero;

        }

        /// <summary>
        /// Resets only the ball, reading its start from the same level file; obstacles, waves and
        /// sounds keep their current state.
        /// </summary>
        public static void Reinit(ParamFile paramFile)
        {
            Ball.mPosition = new Vector2D(paramFile.GetInt(@"BallPosX"), paramFile.GetInt(@"BallPosY"));
            Ball.mCurrentFrame = 0;
            // -1 ends any death animation, so Ball.Update runs physics again.
            Ball.mCurrentAnim = -1;
            Ball.mIsDead = false;
            Ball.mAcceleration = Vector2D.Zero;

            if (World == World.W_GROUND)
            {
                Ball.mSpeed = new Vector2D(-5, 0);
            }
            else if (World == World.W_ICE)
            {
                Ball.mSpeed = new Vector2D(-3, 0);
            }
            else
            {
                // Wood starts at rest, as after Init.
                Ball.mSpeed = Vector2D.Zero;
            }
        }

        /// <summary>
        /// Frees the images, obstacles, ball and sounds; afterwards Ball.Update must not run until
        /// Init is called again.
        /// </summary>
        public static void Dispose()
        {
            LevelImg.Dispose();
            BackImage.Dispose();

            foreach (Obstacle obstacle in Obstacles)
            {
                obstacle.Dispose();
            }

            Obstacles.Clear();
            Obstacles = null;

            Ball.Dispose();

            // Null checks are needed because each world loads only some of the slots.
            for(int i=0; i < (int)LevelSound.NB_SOUNDS; i++)
            {
                if(Sounds[i] != null)
                {
                    Sounds[i].Dispose();
                    Sounds[i] = null;
                }
            }
        }
    }
}
