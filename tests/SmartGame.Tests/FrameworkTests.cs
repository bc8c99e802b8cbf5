/*
 * Tests for the SmartGame framework: the form's timer and input routing, screen switching and
 * window closing, rotated fonts, param files, localization, and the menu and black-screen widgets.
 * Form tests start from StartScreen, which resets SGGlobals and installs a RecordingScreen. That
 * screen logs every call it gets and paints its buffer red. Tests share static SGGlobals state,
 * which is why test parallelization is disabled for the assembly.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SmartGame;
using Xunit;

namespace SmartGame.Tests
{
	public class FormTests
	{
		/// <summary>
		/// Clearing gCurrentScreen before ChangeScreen makes the new screen's log start with the
		/// "Init;" that ChangeScreen triggers.
		/// </summary>
		private RecordingScreen StartScreen()
		{
			// 240x320 matches RecordingScreen's buffer and the ClientSize asserted below.
			SGGlobals.gScreenSize = new Size(240, 320);
			SGGlobals.gCurrentScreen = null;
			RecordingScreen lScreen = new RecordingScreen();
			SGGlobals.ChangeScreen(lScreen);
			return lScreen;
		}

		[Fact]
		public void TimerUpdatesAndPaintsTheCurrentScreen()
		{
			RecordingScreen lScreen = StartScreen();
			using (TouchForm lForm = new TouchForm())
			{
				// A short interval lets a timer tick arrive well inside PumpUntil's five-second
				// limit.
				lForm.Timer.Interval = 10;
				lForm.Show();
				Assert.Equal(new Size(240, 320), lForm.ClientSize);
				Assert.True(TouchForm.PumpUntil(() => lScreen.mCalls.Contains("Update;")));

				using (Bitmap lShot = new Bitmap(240, 320))
				{
					// A red centre pixel at (120,160) proves the form painted the screen's buffer,
					// which RecordingScreen.Init cleared to red.
					lForm.DrawToBitmap(lShot, new Rectangle(0, 0, 240, 320));
					Assert.Equal(Color.Red.ToArgb(), lShot.GetPixel(120, 160).ToArgb());
				}
			}
		}

		[Fact]
		public void TouchesAndFocusGoToTheScreenAndADragOnlyWhilePressed()
		{
			RecordingScreen lScreen = StartScreen();
			using (TouchForm lForm = new TouchForm())
			{
				// Neither unpressed Move appears in the expected log, so moves reach the screen
				// only while the left button is down.
				lForm.Touch("Move", MouseButtons.None, 1, 1);
				lForm.Touch("Down", MouseButtons.Left, 5, 6);
				lForm.Touch("Move", MouseButtons.Left, 7, 8);
				lForm.Touch("Up", MouseButtons.Left, 9, 10);
				lForm.Touch("Move", MouseButtons.None, 11, 12);
				lForm.Focus(false);
				lForm.Focus(true);
			}
			// Checked after the using block, so disposing the form adds nothing to the screen's
			// log; points print as "{X=5,Y=6}".
			Assert.Equal("Init;Down{X=5,Y=6};Move{X=7,Y=8};Up{X=9,Y=10};LostFocus;GotFocus;", lScreen.mCalls);
		}

		[Fact]
		public void ChangeScreenDisposesTheOldAndInitsTheNewAndCloseWindowCloses()
		{
			// StartScreen has already run Init on lOld, so after the switch its log reads
			// "Init;Dispose;".
			RecordingScreen lOld = StartScreen();
			RecordingScreen lNew = new RecordingScreen();
			SGGlobals.ChangeScreen(lNew);
			Assert.Equal("Init;Dispose;", lOld.mCalls);
			Assert.Equal("Init;", lNew.mCalls);
			Assert.Same(lNew, SGGlobals.gCurrentScreen);

			// No using block here: CloseWindow is expected to dispose whichever form gCurrentForm
			// holds.
			TouchForm lForm = new TouchForm();
			SGGlobals.gCurrentForm = lForm;
			lForm.Show();
			SGGlobals.CloseWindow();
			Assert.True(lForm.IsDisposed);
		}

		[Fact]
		public void RotatedFontHasTheFaceAndPixelHeightAsked()
		{
			using (TouchForm lForm = new TouchForm())
			{
				SGGlobals.gCurrentForm = lForm;
				// The 270 angle is not checked; only the face, the size of 20 and the pixel unit
				// are.
				Font lFont = SGTools.CreateRotatedFont("DejaVu Sans", 20, 270);
				Assert.Equal("DejaVu Sans", lFont.Name);
				Assert.Equal(20, lFont.Size);
				Assert.Equal(GraphicsUnit.Pixel, lFont.Unit);

				float lDpi;
				using (Graphics g = lForm.CreateGraphics())
					lDpi = g.DpiX;
				// At 96 dpi the expected value is 20 * 72 / 96 = 15.
				Assert.Equal(20 * 72.0f / lDpi, SGTools.AdaptFontSizeForCurrentDPI(20));
			}
		}
	}

	public class ParamTests
	{
		[Fact]
		public void ReadsEachTypeSkipsCommentsAndWritesBack()
		{
			// With true the name is read as an embedded resource. With false, as below, it is read
			// as a file path.
			ParamFile lParams = new ParamFile("SmartGame.Tests.Ressources.Menu.param", true);
			Assert.Equal(2, lParams.GetInt("NbButtons"));
			Assert.Equal("One", lParams.GetString("B0_Name"));
			Assert.Equal(1.5f, lParams.GetFloat("Ratio"));
			Assert.False(lParams.Contains("B9_Name"));
			// A line starting with "//" in the resource must not become a key.
			Assert.False(lParams.Contains("// Menu de test : deux boutons"));
			// Missing keys yield 0 and "" instead of throwing.
			Assert.Equal(0, lParams.GetInt("Missing"));
			Assert.Equal("", lParams.GetString("Missing"));

			lParams.SetInt("NbButtons", 3);
			lParams.SetString("B0_Name", "Un");
			lParams.SetFloat("Ratio", 0.25f);
			lParams.SetInt("New", 7);
			string lPath = Path.GetTempFileName();
			lParams.WriteFile(lPath);
			// Lines are written as name;type;value, with f marking floats.
			Assert.Contains("Ratio;f;0.25", File.ReadAllText(lPath));

			ParamFile lFromPath = new ParamFile(lPath, false);
			ParamFile lFromStream = new ParamFile(File.OpenRead(lPath));
			foreach (ParamFile lRead in new[] { lFromPath, lFromStream })
			{
				Assert.Equal(3, lRead.GetInt("NbButtons"));
				Assert.Equal("Un", lRead.GetString("B0_Name"));
				Assert.Equal(0.25f, lRead.GetFloat("Ratio"));
				Assert.Equal(7, lRead.GetInt("New"));
			}
			File.Delete(lPath);
		}

		[Fact]
		public void LocaGivesTheTextAndTheLanguageFileName()
		{
			SGGlobals.gLocales = new ParamFile(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("LEVEL;str;NIVEAU\n")));
			Assert.Equal("NIVEAU", SGLoca.GetLocalText("LEVEL"));

			SGGlobals.gCurrentLanguage = SGLang.fr;
			Assert.Equal("fr_Texts.param", SGLoca.GetLocalFileName("Texts.param"));
			SGGlobals.gCurrentLanguage = SGLang.en;
			Assert.Equal("en_Texts.param", SGLoca.GetLocalFileName("Texts.param"));
			SGGlobals.gCurrentLanguage = SGLang.es;
			Assert.Equal("es_Texts.param", SGLoca.GetLocalFileName("Texts.param"));
		}
	}

	public class MenuTests
	{
		/// <summary>
		/// SGMenu cherche ses ressources dans l'assembly qui appelle Init
		/// </summary>
		private class TestMenu : SGMenu
		{
			/// <summary>
			/// Menu.param defines two buttons, "One" and "Two".
			/// </summary>
			public TestMenu() : base(new ParamFile("SmartGame.Tests.Ressources.Menu.param", true)) { }
			public override void Init() { base.Init(); }
		}

		private class TestBlackScreen : SGBlackScreen
		{
			public TestBlackScreen() : base(new Size(100, 60), "Pause", 10) { }
			public bool Clicked { get { return mClicked; } }
		}

		[Fact]
		public void ButtonsPressReleaseAndReportTheSelectedOne()
		{
			TestMenu lMenu = new TestMenu();
			lMenu.Init();
			MenuButton lOne = lMenu.mButtons[0];
			MenuButton lTwo = lMenu.mButtons[1];
			Assert.Equal(ButtonState.BS_RELEASED, lOne.mState);

			// (5,5) lies on button one, so it becomes JUST_PRESSED. Update then promotes it to
			// PRESSED and repaints the buffer red there.
			lMenu.OnMouseDown(new Point(5, 5));
			Assert.Equal(ButtonState.BS_JUST_PRESSED, lOne.mState);
			lMenu.Update();
			Assert.Equal(ButtonState.BS_PRESSED, lOne.mState);
			Assert.Equal(Color.Red.ToArgb(), ((Bitmap)lMenu.mBufferImage).GetPixel(5, 5).ToArgb());

			// Glisser hors du bouton le relache
			lMenu.OnMouseMove(new Point(25, 30));
			// The following Update completes the release and redraws that pixel white.
			Assert.Equal(ButtonState.BS_JUST_RELEASED, lOne.mState);
			lMenu.Update();
			Assert.Equal(ButtonState.BS_RELEASED, lOne.mState);
			Assert.Equal(Color.White.ToArgb(), ((Bitmap)lMenu.mBufferImage).GetPixel(5, 5).ToArgb());

			// Releasing over button two at (35,5) selects it.
			lMenu.OnMouseUp(new Point(35, 5));
			Assert.Same(lTwo, lMenu.mSelectedButton);
			Assert.Equal("Two", lMenu.mSelectedButton.mName);

			// An inactive button ignores the press and release, so it stays inactive and nothing
			// is selected.
			lTwo.mState = ButtonState.BS_INACTIF;
			lMenu.OnMouseDown(new Point(35, 5));
			lMenu.OnMouseUp(new Point(35, 5));
			Assert.Equal(ButtonState.BS_INACTIF, lTwo.mState);
			Assert.Null(lMenu.mSelectedButton);
		}

		[Fact]
		public void BlackScreenCentresItsTextAndNotesATap()
		{
			TestBlackScreen lScreen = new TestBlackScreen();
			lScreen.Init();
			Bitmap lBuffer = (Bitmap)lScreen.mBufferImage;
			Assert.Equal(Color.Black.ToArgb(), lBuffer.GetPixel(2, 2).ToArgb());
			// Scans the central 40x30 area for a light pixel (red above 200), which is the centred
			// "Pause" text.
			bool lWhiteInMiddle = false;
			for (int x = 30; x < 70; x++)
				for (int y = 15; y < 45; y++)
					lWhiteInMiddle |= lBuffer.GetPixel(x, y).R > 200;
			Assert.True(lWhiteInMiddle);

			Assert.False(lScreen.Clicked);
			// A tap at (1,1), away from the text, still sets Clicked.
			lScreen.OnMouseDown(new Point(1, 1));
			Assert.True(lScreen.Clicked);
		}
	}
}
