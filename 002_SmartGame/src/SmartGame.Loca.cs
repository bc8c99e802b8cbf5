/*
 * Looks up localized text in SGGlobals.gLocales, which returns an empty string for an unknown key,
 * and builds file names for each language.
 */
using System.Text;

namespace SmartGame
{
    public static class SGLoca
    {
        public static string GetLocalText(string text)
        {
            return SGGlobals.gLocales.GetString(text);
        }

        public static string GetLocalFileName(string fileName)
        {
            switch (SGGlobals.gCurrentLanguage)
            {
                // Values outside the three languages fall back to fr; with en, for example,
                // menu.txt becomes en_menu.txt.
                default:
                case SGLang.fr:
                    return "fr_" + fileName;
                case SGLang.en:
                    return "en_" + fileName;
                case SGLang.es:
                    return "es_" + fileName;
            }
        }
    }
}
