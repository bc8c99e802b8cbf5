using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using Microsoft.WindowsCE.Forms;


/// <summary>
/// Classe regroupant des fonctions utiles à tous les jeux
/// </summary>
namespace SmartGame
{
	public static class SGTools
	{
		/// <summary>
		/// Crée une police de lettre tournée dans le sens horaire de angleInDegrees 
		/// </summary>
		/// <param name="fontname">Le type de font</param>
		/// <param name="fontSize">La taille de la font</param>
		/// <param name="angleInDegrees">L'angle de rotation dans le sens horaire</param>
		/// <returns>Le nouvel objet font créé </returns>
		public static Font CreateRotatedFont(String fontname, int fontSize, int angleInDegrees)
		{
			LogFont myLogFont = new LogFont();
			Graphics objGraphics = SGGlobals.gCurrentForm.CreateGraphics();

			myLogFont.Height = fontSize;
			myLogFont.Escapement = angleInDegrees * 10;
			myLogFont.Orientation = myLogFont.Escapement;
			myLogFont.FaceName = fontname;
			myLogFont.CharSet = LogFontCharSet.Default;
			myLogFont.OutPrecision = LogFontPrecision.Default;
			myLogFont.ClipPrecision = LogFontClipPrecision.Default;
			myLogFont.Quality = LogFontQuality.ClearType;
			myLogFont.PitchAndFamily = LogFontPitchAndFamily.Default;

			objGraphics.Dispose();
			return new Font(myLogFont.FaceName, myLogFont.Height, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Dessine un texte tourne de 90 degres dans le sens horaire depuis position, le haut des lettres
		/// vers +X, comme le dessinait une police de CreateRotatedFont(..., 270) sur le terminal
		/// </summary>
		public static void DrawRotatedString(Graphics g, String text, Font font, Brush brush, Point position)
		{
			g.TranslateTransform(position.X, position.Y);
			g.RotateTransform(90);
			// NoWrap et NoClip gardent la ligne entiere
			g.DrawString(text, font, brush, 0, 0, new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip));
			g.ResetTransform();
		}

		public static float AdaptFontSizeForCurrentDPI(float tFontSizeInPx)
		{
			float myDPI = 0;
			using (Graphics g = SGGlobals.gCurrentForm.CreateGraphics())
			{
				myDPI = g.DpiX;
			}
			float myFontSizeInPt = (tFontSizeInPx * 72.0f) / myDPI;
			return myFontSizeInPt;
		}


	}
}
