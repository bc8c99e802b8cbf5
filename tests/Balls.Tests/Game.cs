using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using SmartGame;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Balls.Tests
{
    /// <summary>
    /// Starts the game as Program.Main does, short of the message loop, and taps its screens.
    /// </summary>
    static class Game
    {
        public static string Dir { get { return Path.GetDirectoryName(typeof(Program).Assembly.GetModules()[0].FullyQualifiedName); } }
        public static string SavePath { get { return Path.Combine(Dir, "Save.param"); } }

        /// <summary>
        /// save replaces Save.param; null keeps the one there is.
        /// </summary>
        public static BallsForm Start(string save)
        {
            if (save != null) File.WriteAllText(SavePath, save);
            Program.gCurrentWorld = World.W_GROUND;
            SGGlobals.gCurrentScreen = null;
            BallsForm lForm = new BallsForm();
            SGGlobals.gCurrentForm = lForm;
            SGGlobals.ChangeScreen(lForm.mScreens[(int)GameScreen.GS_FIRST_SCREEN]);
            return lForm;
        }

        public static MenuScreen OpenMenu(string save)
        {
            Start(save);
            Tap(100, 100);
            return (MenuScreen)SGGlobals.gCurrentScreen;
        }

        /// <summary>
        /// Taps a world's button until the game opens: once for the selected world, twice else.
        /// </summary>
        public static InGameScreen Play(string save, int worldY)
        {
            OpenMenu(save);
            while (!(SGGlobals.gCurrentScreen is InGameScreen)) Tap(30, worldY);
            return (InGameScreen)SGGlobals.gCurrentScreen;
        }

        public static void Tap(int x, int y)
        {
            SGScreen lScreen = SGGlobals.gCurrentScreen;
            lScreen.OnMouseDown(new Point(x, y));
            Updates(1, lScreen.Update);
            lScreen.OnMouseUp(new Point(x, y));
            Updates(1);
        }

        /// <summary>
        /// Runs count frames of update, the current screen's when it is null, each after a pause as the
        /// form's timer makes: Mono's SoundPlayer crashes when two plays of one sound overlap, and the
        /// first play of a level's sound takes a few milliseconds.
        /// </summary>
        public static void Updates(int count, Action update = null)
        {
            for (int i = 0; i < count; i++)
            {
                Thread.Sleep(10);
                if (update != null) update();
                else SGGlobals.gCurrentScreen.Update();
            }
        }

        public static int Pixel(int x, int y)
        {
            return ((Bitmap)SGGlobals.gCurrentScreen.mBufferImage).GetPixel(x, y).ToArgb();
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }
    }
}
