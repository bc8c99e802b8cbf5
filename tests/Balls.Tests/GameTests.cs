/*
 * Drives ground levels 1 and 2 through InGameScreen the way a player would. The Game helpers open
 * the menu, tap into the game and run updates. The tests read the private mGameState and
 * mChronometer by reflection, and they place the ball directly to force a death or a finish. They
 * check the starter screen, waves from a drag, the ball's fall, the restart after a death, and the
 * win path that saves the record and ends on the menu.
 */
using System.IO;
using System.Drawing;
using System.Threading;
using SmartGame;
using Xunit;

namespace Balls.Tests
{
    public class InGameTests
    {
        /// <summary>
        /// Y of the ground world's button on the menu; Game.Play taps x 30 at this height until the
        /// game opens.
        /// </summary>
        const int GROUND = 75;

        static GameState State(InGameScreen screen)
        {
            return Game.Field<GameState>(screen, "mGameState");
        }

        /// <summary>
        /// Zeroing the speed as well makes the next update start from rest, so the position alone
        /// decides what the ball touches.
        /// </summary>
        static void PutBall(double x, double y)
        {
            Level.Ball.mPosition = new Vector2D(x, y);
            Level.Ball.mSpeed = Vector2D.Zero;
        }

        /// <summary>
        /// Starts ground level 1, then puts the ball at x, y for one update.
        /// </summary>
        static InGameScreen PlayBallAt(string save, double x, double y)
        {
            InGameScreen lScreen = Game.Play(save, GROUND);
            // The tap moves the level from GS_STARTER to GS_GAME, so the single update below
            // checks the placed ball for a death or a finish.
            Game.Tap(100, 100);
            PutBall(x, y);
            Game.Updates(1, lScreen.Update);
            return lScreen;
        }

        /// <summary>
        /// Updates until the state leaves the given one, at most count times.
        /// </summary>
        static void UpdatesWhile(InGameScreen screen, GameState state, int count)
        {
            // Stops once ChangeScreen has replaced the screen, as after the last level's win, so a
            // screen whose Dispose has run gets no further update.
            for (int i = 0; i < count && SGGlobals.gCurrentScreen == screen && State(screen) == state; i++) Game.Updates(1, screen.Update);
        }

        [Fact]
        public void LevelLoadsAndATapStartsPlayAndTheChronometer()
        {
            InGameScreen lScreen = Game.Play("", GROUND);
            Assert.Equal(GameState.GS_STARTER, State(lScreen));
            Assert.Equal(World.W_GROUND, Level.World);
            Assert.Equal(4, Level.Obstacles.Count);
            Assert.Equal("Pousse la balle vers l'arrivee", Level.Tips);
            // InGameScreen.Update has no GS_STARTER case, so these updates only redraw and the
            // ball stays at its start (150, 40).
            Game.Updates(5);
            Assert.Equal(new Vector2D(150, 40), Level.Ball.mPosition);

            Game.Tap(100, 100);
            Assert.Equal(GameState.GS_GAME, State(lScreen));
            // Waiting past one second lets the chronometer, started by the tap, read 00:01 on the
            // next update.
            Thread.Sleep(1100);
            Game.Updates(1);
            Assert.Equal("00:01", Game.Field<Chronometer>(lScreen, "mChronometer").mTimeStr);
            Assert.True(Level.Ball.mPosition.X < 150);
        }

        [Fact]
        public void DraggingSendsWavesThatPushTheBall()
        {
            InGameScreen lScreen = Game.Play("", GROUND);
            Game.Tap(100, 100);
            Game.Updates(60);
            Vector2D lStart = Level.Ball.mPosition;
            // The press and the moves stay 10 to the right of the ball and 15 above it, which
            // keeps Level.MousePos there. Each update in GS_GAME passes it to Level.Waves.Update,
            // and the ball is expected to be pushed more than 20 pixels down, away from the touch.
            lScreen.OnMouseDown(new Point((int)lStart.X + 10, (int)lStart.Y - 15));
            for (int i = 0; i < 30; i++)
            {
                lScreen.OnMouseMove(new Point((int)lStart.X + 10, (int)lStart.Y - 15));
                Game.Updates(1, lScreen.Update);
            }
            Assert.NotEmpty(Level.Waves);
            Assert.True(Level.Ball.mPosition.Y > lStart.Y + 20);
            // OnMouseUp resets MousePos to zero whatever the state, which ends the touch.
            lScreen.OnMouseUp(new Point(0, 0));
            Assert.Equal(Vector2D.Zero, Level.MousePos);
        }

        [Fact]
        public void BallFallsAndRestsOnTheWallsWhileTheFinishAnimates()
        {
            Game.Play("", GROUND);
            Game.Tap(100, 100);
            int lFrames = 0;
            for (int i = 0; i < 100; i++)
            {
                Game.Updates(1);
                // Sets bit n for each frame n that the fourth obstacle shows, so 3 means that
                // frames 0 and 1 both appeared.
                lFrames |= 1 << Level.Obstacles[3].mCurrentFrame;
            }
            Assert.InRange(Level.Ball.mPosition.X, 0, 25);
            Assert.InRange(Level.Ball.mPosition.Y, 35, 45);
            Assert.False(Level.Ball.mIsDead);
            Assert.Equal(3, lFrames);
        }

        [Fact]
        public void DeathPlaysTheAnimationThenRestartsTheLevel()
        {
            // At (195, 150) the ball dies on its first update, giving GS_LOOSE with animation 0.
            InGameScreen lScreen = PlayBallAt("", 195, 150);
            Assert.Equal(GameState.GS_LOOSE, State(lScreen));
            Assert.Equal(0, Level.Ball.mCurrentAnim);
            // Within 5 updates the death animation ends; Level.Reinit then puts the ball back at
            // (150, 40), alive and with no animation (-1).
            UpdatesWhile(lScreen, GameState.GS_LOOSE, 5);
            Assert.Equal(GameState.GS_STARTER, State(lScreen));
            Assert.Equal(new Vector2D(150, 40), Level.Ball.mPosition);
            Assert.False(Level.Ball.mIsDead);
            Assert.Equal(-1, Level.Ball.mCurrentAnim);
        }

        [Fact]
        public void FinishOpensTheNextLevelKeepsTheRecordAndEndsOnTheMenu()
        {
            // The save already holds level 1, so finishing level 1 does not beat it (1 > 1 is
            // false) and GroundMin stays 9.
            InGameScreen lScreen = PlayBallAt("GroundLevel;i;1\nGroundMin;i;9\n", 25, 265);
            Assert.Equal(GameState.GS_WIN, State(lScreen));
            Assert.Equal(Level.Ball.mWinAnim, Level.Ball.mCurrentAnim);
            UpdatesWhile(lScreen, GameState.GS_WIN, 5);
            Assert.Equal(GameState.GS_STARTER, State(lScreen));
            Assert.Equal("Gare a la tondeuse", Level.Tips);
            Assert.Contains("GroundMin;i;9", File.ReadAllText(Game.SavePath));

            Game.Tap(100, 100);
            Game.Updates(5);
            // Five frames of play on level 2 are expected to leave its third obstacle at Y 72.
            Assert.Equal(72, Level.Obstacles[2].mPosition.Y);
            PutBall(25, 265);
            // The ball at (25, 265) reaches the finish within two updates; the menu is expected
            // after the win, so level 2 is the ground world's last.
            UpdatesWhile(lScreen, GameState.GS_GAME, 2);
            UpdatesWhile(lScreen, GameState.GS_WIN, 5);
            MenuScreen lMenu = Assert.IsType<MenuScreen>(SGGlobals.gCurrentScreen);
            // Level 2 beats the saved 1, so SaveRecord writes level 2 and 0 minutes. The menu
            // rereads the file and shows 00:00.
            Assert.Equal("NIVEAU 2 TEMPS 00:00", Game.Field<string[]>(lMenu, "mRecords")[(int)World.W_GROUND]);
            Assert.Contains("GroundLevel;i;2", File.ReadAllText(Game.SavePath));
            Assert.Contains("GroundMin;i;0", File.ReadAllText(Game.SavePath));
        }
    }
}
