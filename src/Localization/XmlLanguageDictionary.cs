/*
 * Reads a language's texts from the XML file on the first lookup, not when the dictionary is
 * built. It turns each Item's attributes into "uid.property" keys, and GetValue looks up the key
 * made the same way.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using TraceTool;

namespace RalleVan.Localization
{
    /// <summary>
    /// A language dictionary read from an XML file, on first use:
    /// <c>&lt;Dictionary&gt;&lt;Item uid="3" Text="..." Content="..." /&gt;...&lt;/Dictionary&gt;</c>,
    /// one attribute per property.
    /// </summary>
    public class XmlLanguageDictionary : LanguageDictionary
    {
        private readonly Lazy<Dictionary<string, string>> values;

        public XmlLanguageDictionary(string xmlFilePath)
        {
            // The default Lazy mode runs Load only once, even when several threads ask at the same
            // time. An exception from Load is kept and thrown again on every later lookup.
            values = new Lazy<Dictionary<string, string>>(() => Load(xmlFilePath));
        }

        protected override string GetValue(string uid, string vid)
        {
            string value;
            // A missing key leaves value null, and Translate turns that into its not-found
            // exception. For example, uid "15" with vid "Text" looks up "15.Text".
            values.Value.TryGetValue(uid + "." + vid, out value);
            return value;
        }

        /// <summary>
        /// Reads every item's properties, keyed "uid.property".
        /// </summary>
        private static Dictionary<string, string> Load(string xmlFilePath)
        {
            TTrace.Debug.Send("Loading language dictionary", xmlFilePath);
            var result = new Dictionary<string, string>();
            foreach (XElement item in XDocument.Load(xmlFilePath).Root.Elements("Item"))
            {
                // An Item with no uid gives null here, so its keys come out as ".Text" and
                // similar.
                string uid = (string)item.Attribute("uid");
                foreach (XAttribute attribute in item.Attributes())
                {
                    // The uid attribute is skipped, so it is not stored as a property. A repeated
                    // uid and attribute overwrites the value read earlier.
                    if (attribute.Name.LocalName != "uid")
                        result[uid + "." + attribute.Name.LocalName] = attribute.Value;
                }
            }
            return result;
        }
    }
}
