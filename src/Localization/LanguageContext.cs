using System.Globalization;

namespace RalleVan.Localization
{
    /// <summary>
    /// Holds the culture of the user interface; setting it switches LanguageDictionary.Current.
    /// </summary>
    public class LanguageContext
    {
        private static readonly LanguageContext instance = new LanguageContext();
        private volatile CultureInfo culture = CultureInfo.CurrentUICulture;

        private LanguageContext()
        {
        }

        public static LanguageContext Instance
        {
            get { return instance; }
        }

        public CultureInfo Culture
        {
            get { return culture; }
            set { culture = value; }
        }
    }
}
