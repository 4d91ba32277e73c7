/*
 * Looks up localized strings from the embedded strings resource and switches the current thread's
 * culture, which decides which language's text later lookups return.
 */
using System.Resources;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace MenuOnlineFendanix.Utilities
{
    public static class TranslationManager
    {
        private static ResourceManager _rm;

        static TranslationManager()
        {
            // The base name must match the embedded resource's qualified name in this assembly, or
            // lookups fail at runtime.
            _rm = new ResourceManager("MenuOnlineFendanix.Languages.strings", Assembly.GetExecutingAssembly());
        }

        public static string GetTranslation(string name)
        {
            // The result is null when the key is absent from the current UI culture and every
            // fallback culture.
            var translation = _rm.GetString(name);
            return translation;
        }

        public static void ChangeLanguage(string language)
        {
            //cambia el cultura y cultura de la UI
            var cultureInfo = new CultureInfo(language);
            // CurrentUICulture drives which resource set GetString reads, and CurrentCulture
            // drives number and date formatting. An unknown culture name throws before either is
            // changed.
            CultureInfo.CurrentCulture = cultureInfo;
            CultureInfo.CurrentUICulture = cultureInfo;

        }


    }
}
