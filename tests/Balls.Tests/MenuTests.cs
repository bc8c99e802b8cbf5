/*
 * Checks the title screen and the menu by tapping screens that are drawn into a buffer. Each test
 * writes Save.param first through Game.Start or Game.OpenMenu, so what is on disk decides the
 * language, records and selected texts the screens show. Pixel checks read colours from the
 * current screen's buffer, and the records are read from the menu's private mRecords. The cases
 * cover the saved language, the world buttons, the records text, the language switch, the reset
 * panel, the rules and quit buttons, and the log of the hot-key message handler.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using Microsoft.WindowsCE.Forms;
using SmartGame;
using Xunit;

namespace Balls.Tests
{
    public class StartAndMenuTests
    {
        // Button centres in Menu.param
        const int PLAY = 65, RULES = 110, QUIT = 155, REINIT = 205, GROUND = 75, ICE = 135;

        /// <summary>
        /// mRecords holds one display string per world, indexed by (int)World.
        /// </summary>
        static string[] Records(MenuScreen menu)
        {
            return Game.Field<string[]>(menu, "mRecords");
        }

        [Fact]
        public void StartShowsTheTitleInTheSavedLanguage()
        {
            // With no Save.param the language is French, as the NIVEAU text shows; a saved Lang of
            // 1 gives English below.
            File.Delete(Game.SavePath);
            using (BallsForm lForm = Game.Start(null))
            {
                Assert.IsType<FirstScreen>(SGGlobals.gCurrentScreen);
                Assert.Equal(SGLang.fr, SGGlobals.gCurrentLanguage);
                Assert.Equal("NIVEAU", SGLoca.GetLocalText("LEVEL"));
                Assert.Equal(128, Color.FromArgb(Game.Pixel(120, 160)).B);
                // SGForm takes gScreenSize as its client size only in OnLoad, which Show triggers,
                // so the size is checked after it.
                lForm.Show();
                Assert.Equal(new Size(240, 320), lForm.ClientSize);
            }
            Game.Start("Lang;i;1\n");
            Assert.Equal("LEVEL", SGLoca.GetLocalText("LEVEL"));
        }

        [Fact]
        public void TitleOpensTheMenuOnATapPressedOnIt()
        {
            Game.Start("");
            // A release with no press on the title screen does nothing; only a full tap opens the
            // menu.
            SGGlobals.gCurrentScreen.OnMouseUp(new Point(100, 100));
            Assert.IsType<FirstScreen>(SGGlobals.gCurrentScreen);
            Game.Tap(100, 100);
            Assert.IsType<MenuScreen>(SGGlobals.gCurrentScreen);
        }

        [Fact]
        public void WorldsAreSelectedThenPlayed()
        {
            Game.OpenMenu("");
            // The first tap on a world selects it and colours the screen's edge; the second tap on
            // the same world starts the game.
            Game.Tap(30, ICE);
            Assert.Equal(World.W_ICE, Program.gCurrentWorld);
            Assert.Equal(Color.LightSteelBlue.ToArgb(), Game.Pixel(235, 100));
            Game.Tap(30, ICE);
            Assert.IsType<InGameScreen>(SGGlobals.gCurrentScreen);
            Assert.Equal(World.W_ICE, Level.World);

            Game.OpenMenu("");
            // The play button starts the selected world, which Game.Start has set to ground.
            Game.Tap(170, PLAY);
            Assert.Equal(World.W_GROUND, Level.World);
        }

        [Fact]
        public void RecordsReadFromSaveParamAndLocalized()
        {
            // Missing keys read as 0: ice has no IceMin and shows 00:12, and wood, absent from the
            // file, shows level 0 at 00:00.
            MenuScreen lMenu = Game.OpenMenu("GroundLevel;i;4\nGroundMin;i;3\nGroundSec;i;7\nIceLevel;i;1\nIceSec;i;12\n");
            Assert.Equal("NIVEAU 4 TEMPS 03:07", Records(lMenu)[(int)World.W_GROUND]);
            Assert.Equal("NIVEAU 1 TEMPS 00:12", Records(lMenu)[(int)World.W_ICE]);
            Assert.Equal("NIVEAU 0 TEMPS 00:00", Records(lMenu)[(int)World.W_WOOD]);
            lMenu = Game.OpenMenu("Lang;i;1\nGroundLevel;i;4\nGroundMin;i;3\nGroundSec;i;7\n");
            Assert.Equal("LEVEL 4 TIME 03:07", Records(lMenu)[(int)World.W_GROUND]);
        }

        [Fact]
        public void LanguageSwitchesTextsAndImagesAndIsKept()
        {
            MenuScreen lMenu = Game.OpenMenu("GroundLevel;i;2\n");
            Assert.Equal(Color.Firebrick.ToArgb(), Game.Pixel(170, PLAY));
            // The button at (80, 300) switches to English and the one at (30, 300) switches back
            // to French. Each switch writes Lang into Save.param and keeps the other keys.
            Game.Tap(80, 300);
            Assert.Equal(SGLang.en, SGGlobals.gCurrentLanguage);
            Assert.Equal(Color.RoyalBlue.ToArgb(), Game.Pixel(170, PLAY));
            Assert.Equal("LEVEL 2 TIME 00:00", Records(lMenu)[(int)World.W_GROUND]);
            Assert.Contains("Lang;i;1", File.ReadAllText(Game.SavePath));
            Assert.Contains("GroundLevel;i;2", File.ReadAllText(Game.SavePath));

            // Start(null) keeps the file, so the English saved above is loaded again.
            Game.Start(null);
            Assert.Equal(SGLang.en, SGGlobals.gCurrentLanguage);
            Game.Tap(100, 100);
            Game.Tap(30, 300);
            Assert.Equal(SGLang.fr, SGGlobals.gCurrentLanguage);
            Assert.Contains("Lang;i;0", File.ReadAllText(Game.SavePath));
        }

        /// <summary>
        /// Opens the panel, taps answer, and lets it close.
        /// </summary>
        static MenuScreen Reset(int answerX)
        {
            // The saved records give ground level 2 at 01:05 and ice level 1; only the selected
            // world, ground, is cleared.
            MenuScreen lMenu = Game.OpenMenu("GroundLevel;i;2\nGroundMin;i;1\nGroundSec;i;5\nIceLevel;i;1\n");
            Game.Tap(170, REINIT);
            // While the panel is open Play is inactive, and the loop updates at most 20 times
            // until the Oui button is released.
            Assert.Equal(SmartGame.ButtonState.BS_INACTIF, lMenu.GetNamedButton("Play").mState);
            for (int i = 0; i < 20 && lMenu.GetNamedButton("Oui").mState != SmartGame.ButtonState.BS_RELEASED; i++) lMenu.Update();
            // answerX picks the answer: the tests below use 140 for Oui and 200 for Non.
            Game.Tap(answerX, 255);
            Game.Updates(20);
            Assert.Equal(SmartGame.ButtonState.BS_RELEASED, lMenu.GetNamedButton("Play").mState);
            Assert.Equal(SmartGame.ButtonState.BS_INACTIF, lMenu.GetNamedButton("Oui").mState);
            Assert.False(((OnOffButton)lMenu.GetNamedButton("Reinitialiser")).mOn);
            return lMenu;
        }

        [Fact]
        public void ResetOuiClearsTheSelectedWorldsRecord()
        {
            MenuScreen lMenu = Reset(140);
            Assert.Equal("NIVEAU 0 TEMPS 00:00", Records(lMenu)[(int)World.W_GROUND]);
            string lSave = File.ReadAllText(Game.SavePath);
            Assert.Contains("GroundLevel;i;0", lSave);
            Assert.Contains("GroundSec;i;0", lSave);
            // Ice keeps its level, so a reset clears only the selected world.
            Assert.Contains("IceLevel;i;1", lSave);
        }

        [Fact]
        public void ResetNonLeavesTheRecord()
        {
            MenuScreen lMenu = Reset(200);
            Assert.Equal("NIVEAU 2 TEMPS 01:05", Records(lMenu)[(int)World.W_GROUND]);
            Assert.Contains("GroundLevel;i;2", File.ReadAllText(Game.SavePath));
        }

        [Fact]
        public void RulesOpenAndTheirQuitButtonComesBack()
        {
            Game.OpenMenu("Lang;i;1\n");
            Game.Tap(170, RULES);
            Assert.IsType<RulesScreen>(SGGlobals.gCurrentScreen);
            Assert.Equal(Color.DarkSlateGray.ToArgb(), Game.Pixel(100, 100));
            Game.Tap(200, 290);
            Assert.IsType<MenuScreen>(SGGlobals.gCurrentScreen);
        }

        [Fact]
        public void QuitClosesTheProgram()
        {
            Game.OpenMenu("");
            SGGlobals.gCurrentForm.Show();
            Game.Tap(170, QUIT);
            // After the quit tap the form that was shown is expected to be disposed.
            Assert.True(SGGlobals.gCurrentForm.IsDisposed);
        }

        [Fact]
        public void HomeKeyHandlerLogsEachMessage()
        {
            string lLog = Path.Combine(Game.Dir, "test.param");
            File.Delete(lLog);
            using (BallsForm lForm = Game.Start(""))
            {
                lForm.Show();
                MessageHandler lHandler = new MessageHandler();
                // WndProc is protected, so reflection calls it; the MessageWindow here has no
                // native window, so messages reach it only when handed in this way.
                MethodInfo lWndProc = typeof(MessageHandler).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (int lMsg in new[] { 0x0001, MessageHandler.WM_HOTKEY })
                {
                    lWndProc.Invoke(lHandler, new object[] { new Message { Msg = lMsg } });
                }
                // One entry per message, keyed Mess plus its order; carriage returns are removed
                // so the check does not depend on the platform's line ending.
                Assert.Equal("Mess0;i;1\nMess1;i;786\n", File.ReadAllText(lLog).Replace("\r", ""));
            }
        }
    }
}
