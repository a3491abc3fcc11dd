using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace RalleVan.Localization
{
    /// <summary>
    /// The texts of one language, looked up by element uid and property ("Text" or "Content").
    /// One dictionary is registered per culture; Current follows LanguageContext.Instance.Culture.
    /// Called from the UI, worker and engine callback threads.
    /// </summary>
    public abstract class LanguageDictionary
    {
        private static readonly Dictionary<string, LanguageDictionary> registeredDictionaries = new Dictionary<string, LanguageDictionary>();
        private static readonly object registeredLock = new object();

        /// <summary>
        /// Registers the dictionary of a culture, replacing any registered before.
        /// </summary>
        public static void RegisterDictionary(CultureInfo culture, LanguageDictionary dictionary)
        {
            lock (registeredLock)
            {
                registeredDictionaries[culture.Name] = dictionary;
            }
        }

        /// <summary>
        /// The dictionary registered for LanguageContext.Instance.Culture, or en-US's when that
        /// culture has none; null when en-US has none either.
        /// </summary>
        public static LanguageDictionary Current
        {
            get
            {
                CultureInfo culture = LanguageContext.Instance.Culture;
                lock (registeredLock)
                {
                    LanguageDictionary dictionary;
                    if (culture != null && registeredDictionaries.TryGetValue(culture.Name, out dictionary))
                        return dictionary;
                    registeredDictionaries.TryGetValue("en-US", out dictionary);
                    return dictionary;
                }
            }
        }

        /// <summary>
        /// The value of property <paramref name="vid"/> of element <paramref name="uid"/>. A key
        /// the dictionary does not hold throws ResourceReferenceKeyNotFoundException.
        /// </summary>
        public T Translate<T>(string uid, string vid)
        {
            string value = GetValue(uid, vid);
            if (value == null)
                ThrowKeyNotFound(uid, vid);
            return (T)(object)value;
        }

        /// <summary>
        /// The "Text" property of element <paramref name="uid"/>.
        /// </summary>
        public T Translate<T>(string uid)
        {
            return Translate<T>(uid, "Text");
        }

        /// <summary>
        /// The value of property <paramref name="vid"/> of element <paramref name="uid"/>, or null.
        /// </summary>
        protected abstract string GetValue(string uid, string vid);

        /// <summary>
        /// Kept apart, and never inlined, so that Translate loads no WPF type until a key is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ThrowKeyNotFound(string uid, string vid)
        {
            throw new System.Windows.ResourceReferenceKeyNotFoundException("No translation for " + uid + "." + vid, uid + "." + vid);
        }
    }
}
