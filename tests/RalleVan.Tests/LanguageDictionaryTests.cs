using System;
using System.Globalization;
using System.IO;
using RalleVan.Localization;
using RalleVan.Properties;
using RalleVan.ViewModels;
using Xunit;

namespace RalleVan.Tests
{
    /// <summary>
    /// The seven dictionaries, registered as App.SetLanguageDictionary registers them, follow
    /// LanguageContext.Instance.Culture. The collection keeps the culture switches apart from
    /// other tests that read LanguageDictionary.Current.
    /// </summary>
    [Collection("LanguageContext")]
    public class LanguageDictionaryTests
    {
        private static readonly string[] Cultures = { "en-US", "de-DE", "es-ES", "fr-FR", "it-IT", "ja-JP", "zh-CN" };

        [Fact]
        public void CurrentFollowsTheCultureAndFallsBackToEnglish()
        {
            foreach (string name in Cultures)
            {
                LanguageDictionary.RegisterDictionary(CultureInfo.GetCultureInfo(name),
                    new XmlLanguageDictionary(Path.Combine(AppContext.BaseDirectory, "Resources", name + ".xml")));
            }
            CultureInfo saved = LanguageContext.Instance.Culture;
            try
            {
                LanguageContext.Instance.Culture = CultureInfo.GetCultureInfo("en-US");
                Assert.Equal("Pictures", LanguageDictionary.Current.Translate<string>("10", "Text"));
                Assert.Equal("OK", LanguageDictionary.Current.Translate<string>("128", "Content"));

                // The language dialog switches it, and keeps the choice for the next start.
                new SelectLanguageViewModel().ChangeLanguage.Execute("de-DE");
                Assert.Equal("de", Settings.Default.Language);
                Assert.Equal("Bilder", LanguageDictionary.Current.Translate<string>("10", "Text"));
                Assert.Equal("Synchronisierung mit: {0} ({1})", LanguageDictionary.Current.Translate<string>("5"));

                // A culture with no dictionary of its own gets en-US's.
                LanguageContext.Instance.Culture = CultureInfo.GetCultureInfo("pt-BR");
                Assert.Equal("Pictures", LanguageDictionary.Current.Translate<string>("10"));

                // Every dictionary holds the Const uids.
                foreach (string name in Cultures)
                {
                    LanguageContext.Instance.Culture = CultureInfo.GetCultureInfo(name);
                    Assert.NotEmpty(LanguageDictionary.Current.Translate<string>(Const.filesString));
                    Assert.NotEmpty(LanguageDictionary.Current.Translate<string>(Const.subFolders));
                }
            }
            finally
            {
                LanguageContext.Instance.Culture = saved;
            }
        }
    }
}
