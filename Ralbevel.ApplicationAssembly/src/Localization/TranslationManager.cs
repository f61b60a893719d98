using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Ralbevel.Localization
{
    /// <summary>
    /// The program's texts by id, from the English table shipped in the library (Strings.en.xml).
    /// </summary>
    public class TranslationManager
    {
        private static readonly TranslationManager instance = new TranslationManager();
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        private TranslationManager()
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Ralbevel.Localization.Strings.en.xml"))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                foreach (XmlElement element in doc.DocumentElement.SelectNodes("string"))
                    strings[element.GetAttribute("id")] = element.InnerText;
            }
        }

        public static TranslationManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The text of the id; an unknown id gives the id back.
        /// </summary>
        public string GetString(string id)
        {
            string text;
            return id != null && strings.TryGetValue(id, out text) ? text : id;
        }

        public object Translate(string id)
        {
            return GetString(id);
        }
    }
}
