/*
 * The main windowed form. It creates the four game screens in a fixed order, then loads global
 * settings during construction. Init reads the embedded Globals.param for frame time, which also
 * sets the timer interval, for screen size and for level counts per world. It reads the saved
 * language from Save.param in the application folder and then loads the localized text file from
 * the embedded locales.
 */
using System;
using System.Text;
using SmartGame;
using System.Reflection;
using System.IO;
using System.Drawing;

namespace Balls
{
    class BallsForm : SGForm
    {
        public BallsForm() : base(SGForm.WindowMode.MODE_WINDOWED)
        {
            // Each screen sits at its GameScreen index: 0 first, 1 menu, 2 rules, 3 in game.
            mScreens = new SGScreen[(int)GameScreen.NB_GAMESTATES];
            mScreens[(int)GameScreen.GS_FIRST_SCREEN] = new FirstScreen();
            mScreens[(int)GameScreen.GS_MENU] = new MenuScreen();
            mScreens[(int)GameScreen.GS_RULES] = new RulesScreen();
            mScreens[(int)GameScreen.GS_GAME] = new InGameScreen();
            Name = "Impact Ball";
            Text = "Impact Ball";
            Init();
        }

        private void Init()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            ParamFile globs = new ParamFile(assembly.GetManifestResourceStream("Balls.Ressources.Globals.param"));
            SGGlobals.gFrameTime = globs.GetInt("FrameTime");
            Timer.Interval = SGGlobals.gFrameTime;
            SGGlobals.gScreenSize = new Size(globs.GetInt("ScreenSizeX"), globs.GetInt("ScreenSizeY"));

            // A trailing backslash is ensured so that file names can be appended directly.
            string applicationDirectory = Path.GetDirectoryName(assembly.GetModules()[0].FullyQualifiedName);
            if (!applicationDirectory.EndsWith("\\")) applicationDirectory += "\\";
            
            ParamFile saveFile = new ParamFile(applicationDirectory + "Save.param", false);
            // The stored integer is cast straight to SGLang.
            SGGlobals.gCurrentLanguage = (SGLang)saveFile.GetInt("Lang");
            SGGlobals.gLocales = new ParamFile(assembly.GetManifestResourceStream(globs.GetString("LocalesDirectory") + SGLoca.GetLocalFileName("Texts.param")));

            Program.gNbLevels = globs.GetInt("NbLevels");
            // Indexed by World cast to int: ground, ice and wood.
            Program.gNbLevelsByWorld = new int[(int)World.W_WORLDS_COUNT];
            Program.gNbLevelsByWorld[(int)World.W_GROUND] = globs.GetInt("NbLevelsGround");
            Program.gNbLevelsByWorld[(int)World.W_ICE] = globs.GetInt("NbLevelsIce");
            Program.gNbLevelsByWorld[(int)World.W_WOOD] = globs.GetInt("NbLevelsWood");
        }
    }
}
