/*
 * Entry point: builds the main form, makes the title screen current through SGGlobals, then runs
 * the message loop until the form closes. It also holds the current world and the level counts
 * shared across screens. SetLanguage stores the chosen language and reloads the localized texts.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using SmartGame;
using System.Media;

namespace Balls
{
    public enum World { W_WOOD, W_ICE, W_GROUND, W_WORLDS_COUNT }
    
    public static class Program
    {
		/// <summary>
		/// Starts on the ground world until another screen changes it.
		/// </summary>
		public static World gCurrentWorld = World.W_GROUND;
        public static int gNbLevels;
        public static int[] gNbLevelsByWorld;

        [MTAThread]
        static void Main()
        {
            SGGlobals.gCurrentForm = new BallsForm();
            MessageHandler lMessageHandler = new MessageHandler();
            SGGlobals.ChangeScreen(SGGlobals.gCurrentForm.mScreens[(int)GameScreen.GS_FIRST_SCREEN]);

            Application.Run(SGGlobals.gCurrentForm);
        }

        public static void SetLanguage(SGLang lang)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            ParamFile lLanguagesParamFile = new ParamFile(assembly.GetManifestResourceStream(@"Balls.Ressources.Globals.param"));
                
                SGGlobals.gCurrentLanguage = lang;
                
                // The resource name joins the LocalesDirectory value from Globals.param with the
                // localized Texts.param name from SGLoca, read after the new language is stored.
                SGGlobals.gLocales = new ParamFile(assembly.GetManifestResourceStream(lLanguagesParamFile.GetString("LocalesDirectory") + SGLoca.GetLocalFileName(@"Texts.param")));
        }
    }
}
