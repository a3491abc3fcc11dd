using System;
using System.Globalization;
using System.IO;
using RalleVan.Localization;
using Xunit;

// The tests share the settings, the language context and the mediator, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalleVan.Tests
{
    /// <summary>
    /// Registers the English dictionary as App.SetLanguageDictionary does and makes it current,
    /// for tests whose code paths translate texts.
    /// </summary>
    internal static class TestDictionaries
    {
        public static void UseEnglish()
        {
            LanguageDictionary.RegisterDictionary(CultureInfo.GetCultureInfo("en-US"),
                new XmlLanguageDictionary(Path.Combine(AppContext.BaseDirectory, "Resources", "en-US.xml")));
            LanguageContext.Instance.Culture = CultureInfo.GetCultureInfo("en-US");
        }
    }
}
