/*
 * Runs the main menu as a screen that draws into its own buffer bitmap. Init loads images,
 * positions and buttons from an embedded parameter file and the records from a save file next to
 * the program, then paints the whole buffer. The touch handlers only change button states, the
 * selected world and the menu mode; Update runs each frame, repaints the buttons whose state
 * changed and moves the confirmation panel. Every button is looked up by the name given in the
 * parameter file. Pure green (0,255,0) is the transparent colour for every overlay.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using SmartGame;
using ButtonState = SmartGame.ButtonState;

namespace Balls
{

  /// <summary>
  /// Button states are shared between the touch handlers and Update. The handlers set BS_JUST_PRESSED or
  /// BS_JUST_RELEASED, and Update draws that change and moves the button to the next ButtonState value.
  /// BS_INACTIF buttons ignore taps.
  /// </summary>
  public class MenuScreen : SGScreen
  {
    /// <summary>
    /// One background per world, indexed by (int)Program.gCurrentWorld: 0 wood, 1 ice, 2 ground.
    /// Init paints the bar, the world-choice strip and the bottom image into each one, so any
    /// rectangle copied from it matches what the screen shows with no buttons on it.
    /// </summary>
    private Image[] mBackImages;
    /// <summary>
    /// Controls what Update does each frame. In MS_SCROLL_DOWN and MS_SCROLL_UP only the panel
    /// animates and button states are not repainted.
    /// </summary>
    private MenuSate mMenuState;
    /// <summary>
    /// Filled by Init in parameter-file order. GetNamedButton searches it, and every handler loops
    /// over it.
    /// </summary>
    private List<MenuButton> mButtons;

    /// <summary>
    /// Drawn again over the confirmation panel, so the world-choice strip always stays on top of
    /// it.
    /// </summary>
    private Image WorldChoice;
    private Point WorldChoicePos;

    /// <summary>
    /// The localized confirmation panel that slides horizontally. Only ValidPos.X changes, between
    /// ValidCloseX and ValidOpenX, by ValidSpeed pixels per frame.
    /// </summary>
    private Image ValidImage;
    private Point ValidPos;
    private int ValidOpenX, ValidCloseX, ValidSpeed;

    /// <summary>
    /// The font is rotated 270 degrees, so each record line runs vertically on screen.
    /// </summary>
    private Font mRecordFont;
    /// <summary>
    /// One preformatted record line per world, using the same index as mBackImages.
    /// </summary>
    private string[] mRecords;
    /// <summary>
    /// X comes from the parameter file. Y is computed so that the rotated text is centred
    /// vertically, and only Init and the Oui reset recompute it.
    /// </summary>
    private Point mRecordPos;

    /// <summary>
    /// Both arrays are sized for the three worlds. Their entries stay null until Init runs, so no
    /// drawing method may be called before Init.
    /// </summary>
    public MenuScreen()
    {
      mBackImages = new Image[(int)World.W_WORLDS_COUNT];
      mRecords = new string[(int)World.W_WORLDS_COUNT];
    }

    /// <summary>
    /// Repaints the whole buffer in back-to-front order: background, panel, world-choice strip,
    /// buttons, record. Anything drawn later covers what came before.
    /// </summary>
    public override void RefreashTotalScreen()
    {
      using(Graphics g = Graphics.FromImage(mBufferImage))
      {
        g.DrawImage(mBackImages[(int)Program.gCurrentWorld], 0, 0);

        ImageAttributes ImgAttr = new ImageAttributes();
        // With the colour key set to a single colour, only pure green pixels of each overlay are
        // skipped, which lets the rectangular images show the background through them.
        ImgAttr.SetColorKey(Color.FromArgb(0, 255, 0), Color.FromArgb(0, 255, 0));

        // The panel is drawn at its current position, closed or open, so a full redraw during or
        // after a slide matches the animation.
        Rectangle R = new Rectangle(ValidPos.X, ValidPos.Y, ValidImage.Width, ValidImage.Height);
        g.DrawImage(ValidImage, R, 0, 0, ValidImage.Width, ValidImage.Height, GraphicsUnit.Pixel, ImgAttr);

        R = new Rectangle(WorldChoicePos.X, WorldChoicePos.Y, WorldChoice.Width, WorldChoice.Height);
        g.DrawImage(WorldChoice, R, 0, 0, WorldChoice.Width, WorldChoice.Height, GraphicsUnit.Pixel, ImgAttr);

        // A BS_PRESSED button shows its pressed image. Any other state shows the released image, or
        // nothing if there is none, so the baked background shows through.
        foreach(MenuButton Btn in mButtons)
        {
          if(Btn.mState == ButtonState.BS_PRESSED)
          {
            R = new Rectangle(Btn.mImagePosition.X, Btn.mImagePosition.Y, Btn.mPressedImage.Width, Btn.mPressedImage.Height);
            g.DrawImage(Btn.mPressedImage, R, 0, 0, Btn.mPressedImage.Width, Btn.mPressedImage.Height, GraphicsUnit.Pixel, ImgAttr);
          }
          else if(Btn.mReleasedImage != null)
          {
            R = new Rectangle(Btn.mImagePosition.X, Btn.mImagePosition.Y, Btn.mReleasedImage.Width, Btn.mReleasedImage.Height);
            g.DrawImage(Btn.mReleasedImage, R, 0, 0, Btn.mReleasedImage.Width, Btn.mReleasedImage.Height, GraphicsUnit.Pixel, ImgAttr);
          }
        }

        // The line runs down the screen from mRecordPos, as the rotated font drew it on the device.
        SGTools.DrawRotatedString(g, mRecords[(int)Program.gCurrentWorld], mRecordFont, new System.Drawing.SolidBrush(Color.FromArgb(255, 255, 255)), mRecordPos);
      }
    }

    /// <summary>
    /// Loads everything and builds the buttons from scratch. The language handlers call it again so
    /// that localized images and texts are reloaded, which means every button state is reset here.
    /// </summary>
    public override void Init()
    {
      // A new buffer is created on each call, so calling Init again drops whatever was painted
      // before.
      mBufferImage = new System.Drawing.Bitmap(SGGlobals.gScreenSize.Width, SGGlobals.gScreenSize.Height);

      String prefix = "Balls.Ressources.Menu.";

      Assembly Asmb = Assembly.GetExecutingAssembly();

      // Every image name and position below is read from Menu.param, and the names are resolved
      // against the embedded resource prefix.
      ParamFile Prm = new ParamFile(Asmb.GetManifestResourceStream(prefix + "Menu.param"));
      {
        // Each background goes to its world's index: ground at 2, ice at 1, wood at 0.
        mBackImages[(int)World.W_GROUND] = new Bitmap(Asmb.GetManifestResourceStream(prefix + Prm.GetString("GroundBack")));
        mBackImages[(int)World.W_ICE] = new Bitmap(Asmb.GetManifestResourceStream(prefix + Prm.GetString("IceBack")));
        mBackImages[(int)World.W_WOOD] = new Bitmap(Asmb.GetManifestResourceStream(prefix + Prm.GetString("WoodBack")));

        WorldChoice = new Bitmap(Asmb.GetManifestResourceStream(prefix + Prm.GetString("WorldChoiceImg")));
        WorldChoicePos = new Point(Prm.GetInt("WorldChoicePosX"), Prm.GetInt("WorldChoicePosY"));

        // SGLoca.GetLocalFileName picks the file for the current language, which is why changing
        // language needs a new Init.
        ValidImage = new Bitmap(Asmb.GetManifestResourceStream(prefix + SGLoca.GetLocalFileName(Prm.GetString("ValidImg"))));
        // The panel starts at its closed X position, the same one the scroll-up animation returns
        // it to.
        ValidPos = new Point(Prm.GetInt("ValidPosXClose"), Prm.GetInt("ValidPosY"));
        ValidOpenX = Prm.GetInt("ValidPosXOpen");
        ValidCloseX = Prm.GetInt("ValidPosXClose");
        ValidSpeed = Prm.GetInt("ValidSpeed");

        ImageAttributes ImgAttr = new ImageAttributes();
        ImgAttr.SetColorKey(Color.FromArgb(0, 255, 0), Color.FromArgb(0, 255, 0));
        
        // Bakes the static decorations into each background once. The erase steps in Update copy
        // from these images, so without this they would wipe the bar and the world-choice strip.
        foreach(Image I in mBackImages)
        {
          using(Graphics g = Graphics.FromImage(I))
          {
            // The bar image is loaded and disposed once per background, so it is read from the
            // resource three times.
            using(Image img1 = new Bitmap(Asmb.GetManifestResourceStream(prefix + Prm.GetString("BarImg"))))
            {
              Rectangle Rect = new Rectangle(Prm.GetInt("BarPosX"), Prm.GetInt("BarPosY"), img1.Width, img1.Height);
              g.DrawImage(img1, Rect, 0, 0, img1.Width, img1.Height, GraphicsUnit.Pixel, ImgAttr);
            }

            Rectangle R = new Rectangle(WorldChoicePos.X, WorldChoicePos.Y, WorldChoice.Width, WorldChoice.Height);
            g.DrawImage(WorldChoice, R, 0, 0, WorldChoice.Width, WorldChoice.Height, GraphicsUnit.Pixel, ImgAttr);

            using(Image img1 =  new Bitmap(Asmb.GetManifestResourceStream(prefix + Prm.GetString("BasImg"))))
            {
              Rectangle Rect = new Rectangle(Prm.GetInt("BasPosX"), Prm.GetInt("BasPosY"), img1.Width, img1.Height);
              g.DrawImage(img1, Rect, 0, 0, img1.Width, img1.Height, GraphicsUnit.Pixel, ImgAttr);
            }
          }
        }

        // A fresh list means that GetNamedButton finds only buttons created in this call.
        mButtons = new List<MenuButton>();

        // Each button's keys are prefixed "B<index>_". For example, the third entry reads B2_Name,
        // B2_PosX and so on.
        for(int i = 0; i < Prm.GetInt("NbButtons"); i++)
        {
          String tPrefix = "B" + i + "_";
          string Name = Prm.GetString(tPrefix + "Name");
          // A non-zero Loc value makes every image of this button load through the localized file
          // name.
          bool IsLocString = Prm.GetInt(tPrefix + "Loc") != 0;
          Point ImagePosition = new Point(Prm.GetInt(tPrefix + "PosX"), Prm.GetInt(tPrefix + "PosY"));

          Image PressedImage;
          if(IsLocString)
          {
            PressedImage = new Bitmap(Asmb.GetManifestResourceStream(prefix + SGLoca.GetLocalFileName(Prm.GetString(tPrefix + "PressImg"))));
          }
          else
          {
            PressedImage = new Bitmap(Asmb.GetManifestResourceStream(prefix + Prm.GetString(tPrefix + "PressImg")));
          }

          // The touch rectangle is separate from the image position and size, so the hit area can
          // differ from what is drawn.
          Rectangle ClickedZone = new Rectangle(Prm.GetInt(tPrefix + "ClicX"), Prm.GetInt(tPrefix + "ClicY"), Prm.GetInt(tPrefix + "ClicTX"), Prm.GetInt(tPrefix + "ClicTY"));

          // Bouton normal
          if(Prm.GetInt(tPrefix + "Type") == 0)
          {
            // An empty ReleasedImg name leaves the image null. The button is then invisible when
            // released, and Update erases its area from the background.
            Image ReleasedImage = null;
            if(!Prm.GetString(tPrefix + "ReleasedImg").Equals(""))
            {
              if(IsLocString)
              {
                ReleasedImage = new Bitmap(Asmb.GetManifestResourceStream(prefix + SGLoca.GetLocalFileName(Prm.GetString(tPrefix + "ReleasedImg"))));
              }
              else
              {
                ReleasedImage = new Bitmap(Asmb.GetManifestResourceStream(prefix + Prm.GetString(tPrefix + "ReleasedImg")));
              }
            }
            mButtons.Add(new MenuButton(Name, ImagePosition, ReleasedImage, PressedImage, ClickedZone));
          }
          // Bouton On/Off
          else if(Prm.GetInt(tPrefix + "Type") == 1)
          {
            // On/off buttons take separate on and off images, each optional in the same way as
            // ReleasedImg. Any Type value other than 0 or 1 creates no button.
            Image OnImage = null;
            Image OffImage = null;
            if(IsLocString)
            {
              if(!Prm.GetString(tPrefix + "OnImage").Equals(""))
              {
                OnImage = new Bitmap(Asmb.GetManifestResourceStream(prefix + SGLoca.GetLocalFileName(Prm.GetString(tPrefix + "OnImage"))));
              }
              if(!Prm.GetString(tPrefix + "OffImage").Equals(""))
              {
                OffImage = new Bitmap(Asmb.GetManifestResourceStream(prefix + SGLoca.GetLocalFileName(Prm.GetString(tPrefix + "OffImage"))));
              }
            }
            else
            {
              if(!Prm.GetString(tPrefix + "OnImage").Equals(""))
              {
                OnImage = new Bitmap(Asmb.GetManifestResourceStream(prefix + Prm.GetString(tPrefix + "OnImage")));
              }
              if(!Prm.GetString(tPrefix + "OffImage").Equals(""))
              {
                OffImage = new Bitmap(Asmb.GetManifestResourceStream(prefix + Prm.GetString(tPrefix + "OffImage")));
              }
            }
            // The last argument starts every on/off button in the off position. The world and
            // language buttons are switched on further down.
            mButtons.Add(new OnOffButton(Name, ImagePosition, OnImage, OffImage, PressedImage, ClickedZone, false));
          }
        }

        // The rotated font is created whenever Init runs, not once per screen.
        mRecordFont = SGTools.CreateRotatedFont("SF Minced Meat Ccedilla", 36, 270);
        {
          // Save.param is read from the folder that holds the running module. A trailing backslash
          // is added so the file name can be joined directly.
          string AssemblyPath = System.IO.Path.GetDirectoryName(Asmb.GetModules()[0].FullyQualifiedName);
          if(!AssemblyPath.EndsWith("\\"))
            AssemblyPath += "\\";

          ParamFile SavePrm = new ParamFile(AssemblyPath + "Save.param", false);
          // Each line reads "<LEVEL> n <TIME> mm:ss" with two-digit minutes and seconds. For
          // example, level 4 reached at 3 min 7 s gives "<LEVEL> 4 <TIME> 03:07".
          mRecords[(int)World.W_GROUND] = string.Format(SGLoca.GetLocalText("LEVEL") + " " + SavePrm.GetInt("GroundLevel") + " " + SGLoca.GetLocalText("TIME") + " {0:00}:{1:00}", SavePrm.GetInt("GroundMin"), SavePrm.GetInt("GroundSec"));
          mRecords[(int)World.W_ICE] = string.Format(SGLoca.GetLocalText("LEVEL") + " " + SavePrm.GetInt("IceLevel") + " " + SGLoca.GetLocalText("TIME") + " {0:00}:{1:00}", SavePrm.GetInt("IceMin"), SavePrm.GetInt("IceSec"));
          mRecords[(int)World.W_WOOD] = string.Format(SGLoca.GetLocalText("LEVEL") + " " + SavePrm.GetInt("WoodLevel") + " " + SGLoca.GetLocalText("TIME") + " {0:00}:{1:00}", SavePrm.GetInt("WoodMin"), SavePrm.GetInt("WoodSec"));
          mRecordPos = new Point(Prm.GetInt("RecordPosX"), 0);
          // Because the text is rotated, its measured width is its height on screen. With a screen
          // height of 320 and a width of 200, Y = 160 - 100 = 60.
          using(Graphics g = Graphics.FromImage(mBufferImage))
            mRecordPos.Y = (int)(SGGlobals.gScreenSize.Height / 2 - g.MeasureString(mRecords[(int)Program.gCurrentWorld], mRecordFont).Width / 2);

          // Oui and Non start locked so they cannot be tapped until the panel has finished sliding
          // open.
          GetNamedButton("Non").mState = ButtonState.BS_INACTIF;
          GetNamedButton("Oui").mState = ButtonState.BS_INACTIF;

          // Only the selected world is switched on. The others keep their default off state from
          // creation.
          switch(Program.gCurrentWorld)
          {
            case World.W_GROUND:
              ((OnOffButton)GetNamedButton("Ground")).SetOn();
              break;
            case World.W_ICE:
              ((OnOffButton)GetNamedButton("Ice")).SetOn();
              break;
            case World.W_WOOD:
              ((OnOffButton)GetNamedButton("Wood")).SetOn();
              break;
          }

          // The active language button is both on and locked, so tapping it again does nothing and
          // only the other language can be chosen.
          if(SGGlobals.gCurrentLanguage == SGLang.fr)
          {
            ((OnOffButton)GetNamedButton("Fr")).SetOn();
            GetNamedButton("Fr").mState = ButtonState.BS_INACTIF;
          }
          else
          {
            ((OnOffButton)GetNamedButton("En")).SetOn();
            GetNamedButton("En").mState = ButtonState.BS_INACTIF;
          }

          // Paints the buffer once all state above is set. After this point, Update repaints only
          // the changes.
          RefreashTotalScreen();
        }
      }
    }

    /// <summary>
    /// Called every frame. It paints into mBufferImage without redrawing everything: only buttons
    /// in a transitional state, or the panel area during a slide.
    /// </summary>
    public override void Update()
    {
      ImageAttributes ImgAttr = new ImageAttributes();
      ImgAttr.SetColorKey(Color.FromArgb(0, 255, 0), Color.FromArgb(0, 255, 0));
      Rectangle Rect;

      switch(mMenuState)
      {
        case MenuSate.MS_NORMAL:
          // Only BS_JUST_PRESSED and BS_JUST_RELEASED are transitional. Update draws them once and advances them,
          // so each change is painted a single time.
          foreach(MenuButton Btn in mButtons)
          {
            if(Btn.mState == ButtonState.BS_JUST_PRESSED)
            {
              using(Graphics g = Graphics.FromImage(mBufferImage))
              {
                Rect = new Rectangle(Btn.mImagePosition.X, Btn.mImagePosition.Y, Btn.mPressedImage.Width, Btn.mPressedImage.Height);
                g.DrawImage(Btn.mPressedImage, Rect, 0, 0, Btn.mPressedImage.Width, Btn.mPressedImage.Height, GraphicsUnit.Pixel, ImgAttr);
              }
              // Moves to the next ButtonState value, so the button is not drawn again on the next
              // frame.
              Btn.mState = Btn.mState + 1;
            }
            else if(Btn.mState == ButtonState.BS_JUST_RELEASED)
            {
              using(Graphics g = Graphics.FromImage(mBufferImage))
              {
                if(Btn.mReleasedImage != null)
                {
                  Rect = new Rectangle(Btn.mImagePosition.X, Btn.mImagePosition.Y, Btn.mReleasedImage.Width, Btn.mReleasedImage.Height);
                  g.DrawImage(Btn.mReleasedImage, Rect, 0, 0, Btn.mReleasedImage.Width, Btn.mReleasedImage.Height, GraphicsUnit.Pixel, ImgAttr);
                }
                else
                {
                  // With no released image, the button's area, sized by its pressed image, is
                  // restored from the current world's background.
                  Rect = new Rectangle(Btn.mImagePosition.X, Btn.mImagePosition.Y, Btn.mPressedImage.Width, Btn.mPressedImage.Height);
                  g.DrawImage(mBackImages[(int)Program.gCurrentWorld], Rect, Rect, GraphicsUnit.Pixel);
                }
              }
              Btn.mState = Btn.mState + 1;
            }
          }
          break;

        // Slides the panel left toward ValidOpenX. Every button is locked while this runs, so taps
        // are ignored.
        case MenuSate.MS_SCROLL_DOWN:
          using(Graphics g = Graphics.FromImage(mBufferImage))
          {
            // The old panel area is erased first so that no trail is left behind as it moves.
            Rect = new Rectangle(ValidPos.X, ValidPos.Y, ValidImage.Width, ValidImage.Height);
            g.DrawImage(mBackImages[(int)Program.gCurrentWorld], Rect, Rect, GraphicsUnit.Pixel);

            // If the next step would reach or pass the open position, the panel snaps to it. With
            // X 300, open 100 and speed 40, X goes 260, 220, 180, 140, then 100.
            if(ValidPos.X - ValidSpeed > ValidOpenX)
            {
              ValidPos.X -= ValidSpeed;
            }
            else
            {
              // Oui and Non are set to BS_RELEASED, so the first taps the menu accepts after the
              // slide are on them.
              ValidPos.X = ValidOpenX;
              GetNamedButton("Oui").mState = ButtonState.BS_RELEASED;
              GetNamedButton("Non").mState = ButtonState.BS_RELEASED;
              mMenuState = MenuSate.MS_NORMAL;
            }

            Rect = new Rectangle(ValidPos.X, ValidPos.Y, ValidImage.Width, ValidImage.Height);
            g.DrawImage(ValidImage, Rect, 0, 0, ValidImage.Width, ValidImage.Height, GraphicsUnit.Pixel, ImgAttr);

            // The erase and the panel cover anything overlapping them, so the world-choice strip,
            // the selected world's button and the record are drawn again on top.
            Rect = new Rectangle(WorldChoicePos.X, WorldChoicePos.Y, WorldChoice.Width, WorldChoice.Height);
            g.DrawImage(WorldChoice, Rect, 0, 0, WorldChoice.Width, WorldChoice.Height, GraphicsUnit.Pixel, ImgAttr);
        
            // Only the selected world's button is repainted, using its released image.
            switch(Program.gCurrentWorld)
            {
              case World.W_GROUND:
                {
                  MenuButton Btn = GetNamedButton("Ground");
                  g.DrawImage(Btn.mReleasedImage, Btn.mImagePosition.X, Btn.mImagePosition.Y);
                  break;
                }
              case World.W_ICE:
                {
                  MenuButton Btn = GetNamedButton("Ice");
                  g.DrawImage(Btn.mReleasedImage, Btn.mImagePosition.X, Btn.mImagePosition.Y);
                  break;
                }
              case World.W_WOOD:
                {
                  MenuButton Btn = GetNamedButton("Wood");
                  g.DrawImage(Btn.mReleasedImage, Btn.mImagePosition.X, Btn.mImagePosition.Y);
                  break;
                }
            }

            SGTools.DrawRotatedString(g, mRecords[(int)Program.gCurrentWorld], mRecordFont, new System.Drawing.SolidBrush(Color.FromArgb(255, 255, 255)), mRecordPos);
          }
          break;

        // Slides the panel back right toward ValidCloseX, the reverse of the scroll-down step.
        case MenuSate.MS_SCROLL_UP:
          using(Graphics g = Graphics.FromImage(mBufferImage))
          {
            Rect = new Rectangle(ValidPos.X, ValidPos.Y, ValidImage.Width, ValidImage.Height);
            g.DrawImage(mBackImages[(int)Program.gCurrentWorld], Rect, Rect, GraphicsUnit.Pixel);

            // If the next step would reach or pass the closed position, the panel snaps to it and
            // the menu is unlocked.
            if(ValidPos.X + ValidSpeed < ValidCloseX)
            {
              ValidPos.X += ValidSpeed;
            }
            else
            {
              ValidPos.X = ValidCloseX;
              
              // Every button is set to BS_JUST_RELEASED, so the next MS_NORMAL frame repaints it once as
              // released and advances it, which undoes the locking done by Reinitialiser.
              foreach(MenuButton Btn in mButtons)
              {
                Btn.mState = ButtonState.BS_JUST_RELEASED;
              }
              // The current language button is locked again afterwards, which keeps the rule set
              // up in Init. Oui and Non return to locked, and Reinitialiser is switched back off.
              if(SGGlobals.gCurrentLanguage == SGLang.en)
              {
                GetNamedButton("En").mState = ButtonState.BS_INACTIF;
              }
              else
              {
                GetNamedButton("Fr").mState = ButtonState.BS_INACTIF;
              }
              ((OnOffButton)GetNamedButton("Reinitialiser")).SetOff();
              GetNamedButton("Oui").mState = ButtonState.BS_INACTIF;
              GetNamedButton("Non").mState = ButtonState.BS_INACTIF;
              mMenuState = MenuSate.MS_NORMAL;
            }

            Rect = new Rectangle(ValidPos.X, ValidPos.Y, ValidImage.Width, ValidImage.Height);
            g.DrawImage(ValidImage, Rect, 0, 0, ValidImage.Width, ValidImage.Height, GraphicsUnit.Pixel, ImgAttr);

            Rect = new Rectangle(WorldChoicePos.X, WorldChoicePos.Y, WorldChoice.Width, WorldChoice.Height);
            g.DrawImage(WorldChoice, Rect, 0, 0, WorldChoice.Width, WorldChoice.Height, GraphicsUnit.Pixel, ImgAttr);
        
            switch(Program.gCurrentWorld)
            {
              case World.W_GROUND:
                {
                  MenuButton Btn = GetNamedButton("Ground");
                  g.DrawImage(Btn.mReleasedImage, Btn.mImagePosition.X, Btn.mImagePosition.Y);
                  break;
                }
              case World.W_ICE:
                {
                  MenuButton Btn = GetNamedButton("Ice");
                  g.DrawImage(Btn.mReleasedImage, Btn.mImagePosition.X, Btn.mImagePosition.Y);
                  break;
                }
              case World.W_WOOD:
                {
                  MenuButton Btn = GetNamedButton("Wood");
                  g.DrawImage(Btn.mReleasedImage, Btn.mImagePosition.X, Btn.mImagePosition.Y);
                  break;
                }
            }

            SGTools.DrawRotatedString(g, mRecords[(int)Program.gCurrentWorld], mRecordFont, new System.Drawing.SolidBrush(Color.FromArgb(255, 255, 255)), mRecordPos);
          }
          break;
      }
      ImgAttr.Dispose();
    }

    /// <summary>
    /// Releases nothing: the images and font are kept for the lifetime of the screen.
    /// </summary>
    public override void Dispose()
    {
    }

    /// <summary>
    /// Linear search by exact, case-sensitive name; the first match wins. It returns null if the
    /// name is missing, and the callers cast or dereference without checking, so Menu.param must
    /// define every name used here.
    /// </summary>
    public MenuButton GetNamedButton(string name)
    {
      foreach(MenuButton Btn in mButtons)
      {
        if(Btn.mName.Equals(name)) return Btn;
      }
      return null;
    }

    /// <summary>
    /// Handles press and drag alike. The button under the finger becomes BS_JUST_PRESSED only from
    /// BS_RELEASED, so a locked button is never pressed. A pressed button the finger slides off
    /// becomes BS_JUST_RELEASED, which cancels it.
    /// </summary>
    public void OnMouseDownOrMove(Point MousePos)
    {
      foreach(MenuButton Btn in mButtons)
      {
        if(Btn.Contains(MousePos))
        {
          if(Btn.mState == ButtonState.BS_RELEASED)
            Btn.mState = ButtonState.BS_JUST_PRESSED;
        }
        else
        {
          if(Btn.mState == ButtonState.BS_PRESSED)
          {
            Btn.mState = ButtonState.BS_JUST_RELEASED;
            // Oui and Non are restored with a full redraw, which also repaints the panel beneath
            // them. They go straight back to BS_RELEASED so that Update does not process them again.
            if(Btn.mName.Equals("Oui") || Btn.mName.Equals("Non"))
            {
              RefreashTotalScreen();
              Btn.mState = ButtonState.BS_RELEASED;
            }
          }
        }
      }
    }

    /// <summary>
    /// Both touch-down and drag use the same hit logic.
    /// </summary>
    public override void OnMouseDown(Point MousePos)
    {
      OnMouseDownOrMove(MousePos);
    }

    public override void OnMouseMove(Point MousePos)
    {
      OnMouseDownOrMove(MousePos);
    }

    /// <summary>
    /// Runs the action of every unlocked button under the lift point. Its state is not checked, so
    /// lifting on a button also acts if the press began elsewhere.
    /// </summary>
    public override void OnMouseUp(Point MousePos)
    {
      foreach(MenuButton Btn in mButtons)
      {
        if(Btn.Contains(MousePos) && Btn.mState != ButtonState.BS_INACTIF)
        {
          Btn.mState = ButtonState.BS_JUST_RELEASED;
          // Every unlocked on/off button is toggled first. The branches below read mOn to find out
          // which way it went.
          if(Btn is OnOffButton)
          {
            if(((OnOffButton)Btn).mOn)
            {
              ((OnOffButton)Btn).SetOff();
            }
            else
            {
              ((OnOffButton)Btn).SetOn();
            }
          }

          // Switching to French locks Fr and saves the choice as the Lang integer in Save.param.
          // Init then rebuilds all screen content in the new language.
          if(Btn.mName.Equals("Fr"))
          {
            Btn.mState = ButtonState.BS_INACTIF;
            Program.SetLanguage(SGLang.fr);
            ((OnOffButton)GetNamedButton("En")).SetOff();
            GetNamedButton("En").mState = ButtonState.BS_JUST_RELEASED;
            // Sauvegarde
            Assembly Asmb = Assembly.GetExecutingAssembly();
            string AssemblyPath = System.IO.Path.GetDirectoryName(Asmb.GetModules()[0].FullyQualifiedName);
            if(!AssemblyPath.EndsWith("\\"))
              AssemblyPath += "\\";

            // Loading the save file before setting Lang keeps its record entries when it is
            // written back.
            ParamFile SavePrm = new ParamFile(AssemblyPath + "Save.param", false);
            SavePrm.SetInt("Lang", (int)SGGlobals.gCurrentLanguage);
            SavePrm.WriteFile(AssemblyPath + "Save.param");
            // Fin Sauvegarde
            Init();
          }
          else if(Btn.mName.Equals("En"))
          {
            Btn.mState = ButtonState.BS_INACTIF;
            Program.SetLanguage(SGLang.en);
            ((OnOffButton)GetNamedButton("Fr")).SetOff();
            GetNamedButton("Fr").mState = ButtonState.BS_JUST_RELEASED;
            // Sauvegarde
            Assembly Asmb = Assembly.GetExecutingAssembly();
            string AssemblyPath = System.IO.Path.GetDirectoryName(Asmb.GetModules()[0].FullyQualifiedName);
            if(!AssemblyPath.EndsWith("\\"))
              AssemblyPath += "\\";

            ParamFile SavePrm = new ParamFile(AssemblyPath + "Save.param", false);
            SavePrm.SetInt("Lang", (int)SGGlobals.gCurrentLanguage);
            SavePrm.WriteFile(AssemblyPath + "Save.param");
            // Fin Sauvegarde
            Init();
          }
          else if(Btn.mName.Equals("Quit"))
          {
            // Closing the form ends the application.
            SGGlobals.gCurrentForm.Close();
          }
          else if(Btn.mName.Equals("Play"))
          {
            // The in-game screen, the same one that a second tap on the selected world opens.
            SGGlobals.ChangeScreen(SGGlobals.gCurrentForm.mScreens[(int)GameScreen.GS_GAME]);
          }
          else if(Btn.mName.Equals("Wood"))
          {
            // mOn now holds the state after the toggle. If the button was off, it selects Wood. If
            // it was already on, the tap turned it off and starts the game instead.
            if(((OnOffButton)Btn).mOn)
            {
              Program.gCurrentWorld = World.W_WOOD;
              ((OnOffButton)GetNamedButton("Ice")).SetOff();
              ((OnOffButton)GetNamedButton("Ground")).SetOff();
              GetNamedButton("Ice").mState = ButtonState.BS_JUST_RELEASED;
              GetNamedButton("Ground").mState = ButtonState.BS_JUST_RELEASED;

              // The world has changed, so the background and record must change too, which needs a
              // full redraw.
              RefreashTotalScreen();
            }
            else
            {
              // The Wood button is left off here; Init switches it back on when the menu is set up
              // again.
              SGGlobals.ChangeScreen(SGGlobals.gCurrentForm.mScreens[(int)GameScreen.GS_GAME]);
            }
          }
          else if(Btn.mName.Equals("Ice"))
          {
            if(((OnOffButton)Btn).mOn)
            {
              Program.gCurrentWorld = World.W_ICE;
              ((OnOffButton)GetNamedButton("Wood")).SetOff();
              ((OnOffButton)GetNamedButton("Ground")).SetOff();
              GetNamedButton("Wood").mState = ButtonState.BS_JUST_RELEASED;
              GetNamedButton("Ground").mState = ButtonState.BS_JUST_RELEASED;

              RefreashTotalScreen();
            }
            else
            {
              SGGlobals.ChangeScreen(SGGlobals.gCurrentForm.mScreens[(int)GameScreen.GS_GAME]);
            }
          }
          else if(Btn.mName.Equals("Ground"))
          {
            if(((OnOffButton)Btn).mOn)
            {
              Program.gCurrentWorld = World.W_GROUND;
              ((OnOffButton)GetNamedButton("Ice")).SetOff();
              ((OnOffButton)GetNamedButton("Wood")).SetOff();
              GetNamedButton("Ice").mState = ButtonState.BS_JUST_RELEASED;
              GetNamedButton("Wood").mState = ButtonState.BS_JUST_RELEASED;

              RefreashTotalScreen();
            }
            else
            {
              SGGlobals.ChangeScreen(SGGlobals.gCurrentForm.mScreens[(int)GameScreen.GS_GAME]);
            }
          }
          else if(Btn.mName.Equals("Rules"))
          {
            SGGlobals.ChangeScreen(SGGlobals.gCurrentForm.mScreens[(int)GameScreen.GS_RULES]);
          }
          else if(Btn.mName.Equals("Reinitialiser"))
          {
            // Reinitialiser has just been toggled on. Every button is locked while the panel
            // opens, including Oui and Non, which the scroll-down step unlocks when it finishes.
            foreach(MenuButton Buttons in mButtons)
            {
              Buttons.mState = ButtonState.BS_INACTIF;
            }
            mMenuState = MenuSate.MS_SCROLL_DOWN;
          }
          else if(Btn.mName.Equals("Oui"))
          {
            // Locking both answers at once means a second tap cannot run the reset twice while the
            // panel slides closed.
            Btn.mState = ButtonState.BS_INACTIF;
            GetNamedButton("Non").mState = ButtonState.BS_INACTIF;
            mMenuState = MenuSate.MS_SCROLL_UP;

            Assembly Asmb = Assembly.GetExecutingAssembly();
            string AssemblyPath = System.IO.Path.GetDirectoryName(Asmb.GetModules()[0].FullyQualifiedName);
            if(!AssemblyPath.EndsWith("\\"))
              AssemblyPath += "\\";

            ParamFile SavePrm = new ParamFile(AssemblyPath + "Save.param", false);

            // Only the current world's level, minutes and seconds are set to 0. The record string
            // is then built again from the values read back, which gives "<LEVEL> 0 <TIME> 00:00".
            switch(Program.gCurrentWorld)
            {
              case World.W_WOOD:
                {
                  SavePrm.SetInt("WoodLevel", 0);
                  SavePrm.SetInt("WoodMin", 0);
                  SavePrm.SetInt("WoodSec", 0);
                  mRecords[(int)World.W_WOOD] = string.Format(SGLoca.GetLocalText("LEVEL") + " " + SavePrm.GetInt("WoodLevel") + " " + SGLoca.GetLocalText("TIME") + " {0:00}:{1:00}", SavePrm.GetInt("WoodMin"), SavePrm.GetInt("WoodSec"));
                  break;
                }
              case World.W_GROUND:
                {
                  SavePrm.SetInt("GroundLevel", 0);
                  SavePrm.SetInt("GroundMin", 0);
                  SavePrm.SetInt("GroundSec", 0);
                  mRecords[(int)World.W_GROUND] = string.Format(SGLoca.GetLocalText("LEVEL") + " " + SavePrm.GetInt("GroundLevel") + " " + SGLoca.GetLocalText("TIME") + " {0:00}:{1:00}", SavePrm.GetInt("GroundMin"), SavePrm.GetInt("GroundSec"));
                  break;
                }
              case World.W_ICE:
                {
                  SavePrm.SetInt("IceLevel", 0);
                  SavePrm.SetInt("IceMin", 0);
                  SavePrm.SetInt("IceSec", 0);
                  mRecords[(int)World.W_ICE] = string.Format(SGLoca.GetLocalText("LEVEL") + " " + SavePrm.GetInt("IceLevel") + " " + SGLoca.GetLocalText("TIME") + " {0:00}:{1:00}", SavePrm.GetInt("IceMin"), SavePrm.GetInt("IceSec"));
                  break;
                }
            }
            // The file is written after the switch, so the reset is saved before the panel
            // finishes closing.
            SavePrm.WriteFile(AssemblyPath + "Save.param");
            // The new, shorter text has a different length, so it is centred again in the same way
            // as in Init.
            using(Graphics g = Graphics.FromImage(mBufferImage))
              mRecordPos.Y = (int)(SGGlobals.gScreenSize.Height / 2 - g.MeasureString(mRecords[(int)Program.gCurrentWorld], mRecordFont).Width / 2);
          }
          else if(Btn.mName.Equals("Non"))
          {
            // Non closes the panel just as Oui does, but leaves the save file and the records
            // untouched.
            Btn.mState = ButtonState.BS_INACTIF;
            GetNamedButton("Oui").mState = ButtonState.BS_INACTIF;
            mMenuState = MenuSate.MS_SCROLL_UP;
          }
        }
      }
    }
  }
}
