// STAND-IN for the online cover search service, which can't be reached here. It searches a local
// cover folder instead (the setting Cover\CoverSearchFolder, by default the Covers folder in the
// program's application data) for .jpg and .jpeg files whose names match the search words.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ralbevel.ApplicationUtils;

namespace Freedb2
{
    public class FreedbHelper
    {
        /// <summary>
        /// The absolute file URIs of the covers whose names match the search words with at least
        /// minimumSimilarity (the share of search words found in the file name), best first; null
        /// where nothing matches.
        /// </summary>
        public string[] findCoverPicture(string searchText, double minimumSimilarity)
        {
            string folder = AppHelper.Instance.GetRegistryString("Cover", "CoverSearchFolder",
                Path.Combine(AppHelper.Instance.ApplicationDataPath, "Covers"));
            string[] searchWords = Words(searchText);
            if (searchWords.Length == 0 || !Directory.Exists(folder))
                return null;

            List<KeyValuePair<double, string>> found = new List<KeyValuePair<double, string>>();
            foreach (string file in Directory.GetFiles(folder))
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                if (extension != ".jpg" && extension != ".jpeg")
                    continue;
                string[] nameWords = Words(Path.GetFileNameWithoutExtension(file));
                double similarity = (double)searchWords.Count(w => nameWords.Contains(w)) / searchWords.Length;
                if (similarity >= minimumSimilarity)
                    found.Add(new KeyValuePair<double, string>(similarity, new Uri(Path.GetFullPath(file)).AbsoluteUri));
            }
            if (found.Count == 0)
                return null;
            return found.OrderByDescending(f => f.Key).Select(f => f.Value).ToArray();
        }

        private static string[] Words(string text)
        {
            if (text == null)
                return new string[0];
            return Regex.Split(text.ToLowerInvariant(), @"[^\p{L}\p{Nd}]+").Where(w => w.Length > 0).Distinct().ToArray();
        }
    }
}
