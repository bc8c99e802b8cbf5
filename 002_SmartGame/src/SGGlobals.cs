using System.Windows.Forms;
using System.Drawing;
using SmartGame;

/// <summary>
/// Classe gérant les variables globales du jeu
/// </summary>
namespace SmartGame
{
	public enum SGLang { fr, en, es };

	public static class SGGlobals
	{
		//Variables d'environnement
		public static SGForm gCurrentForm = null;
		public static SGScreen gCurrentScreen = null;
		public static int gFrameTime;
		public static Size gScreenSize;
		public static ParamFile gLocales = null;
		public static SGLang gCurrentLanguage;

		/// <summary>
		/// Change l'affichage actuel par l'affichage demandé
		/// </summary>
		/// <param name="newGameScreen">L'objet blackscreen qui sera affiché à la place</param>
		public static void ChangeScreen(SGScreen newGameScreen)
		{
			Cursor.Current = Cursors.WaitCursor;
			if (gCurrentScreen != null)
				gCurrentScreen.Dispose();
			gCurrentScreen = newGameScreen;
			gCurrentScreen.Init();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Ferme la fenetre du jeu
		/// </summary>
		public static void CloseWindow()
		{
			gCurrentForm.Close();
		}

	}
}
