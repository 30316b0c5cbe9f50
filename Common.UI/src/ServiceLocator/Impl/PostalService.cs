/*
 * Keeps a map from postal code to city name. Init first loads a cached file from the temp folder,
 * then fetches an HTML page from the given URL, locates a download link by a fixed anchor prefix,
 * and downloads that file over the cache on a background task before parsing it. Parsing reads
 * fixed-width rows from ISO-8859-1 text. TryGetCity returns null until a map has been loaded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.IO;

namespace Common.UI.ServiceLocator.Impl
{
    public class PostalService : IPostalService
    {
        /// <summary>
        /// Replaced as a whole after each successful parse, never modified in place.
        /// </summary>
        private Dictionary<string, string> _postNumberDictionary;

        public async Task<bool> Init(string url)
        {
            bool oldDataOk = false;
            var tempPath = Path.GetTempPath();
            var datFileName = Path.Combine(tempPath, "LatestPostNumbers.dat");

            if (File.Exists(datFileName))
            {
                var datContent = File.ReadAllText(datFileName, Encoding.GetEncoding("iso-8859-1"));
                _postNumberDictionary = ParseContents(datContent);
                oldDataOk = _postNumberDictionary != null;
            }

            // If the refresh fails after the cached data loaded, Init returns false and keeps the
            // old map. Without cached data the exception is rethrown. A page without the link also
            // returns false. Exceptions from reading the cached file occur before this try block
            // and propagate.
            try
            {
                var postiMain = GetHtml(url);
                var keyString = "<a class=\"NORM\" href=\"https://www.posti.fi/webpcode/unzip/PCF_";
                int keyPos1 = postiMain.IndexOf(keyString);
                if (keyPos1 < 0)
                    return false;

                // keyPos2 skips the anchor prefix, which is 22 characters long, so it points at
                // the start of the href value. For example, keyPos1 = 100 gives keyPos2 = 122.
                int keyPos2 = keyPos1 + "<a class=\"NORM\" href=\"".Length;

                await Task.Run(() => DownloadAndParseFile(datFileName, postiMain, keyString, keyPos1, keyPos2)).ConfigureAwait(false);

                return true;
            }
            catch
            {
                if (oldDataOk)
                    return false;
                else
                    throw;
            }
        }

        /// <summary>
        /// A null postalCode makes ContainsKey throw ArgumentNullException; unknown codes return
        /// null.
        /// </summary>
        public string TryGetCity(string postalCode)
        {
            if (_postNumberDictionary == null)
            {
                return null;
            }

            if (_postNumberDictionary.ContainsKey(postalCode))
            {
                return _postNumberDictionary[postalCode];
            }

            return null;
        }
        private void DownloadAndParseFile(string datFileName, string postiMain, string keyString, int keyPos1, int keyPos2)
        {
            using (WebClient postiWeb = new WebClient())
            {
                postiWeb.Headers.Add("User-Agent: FuturaPlan");
                // The substring starts at the href value and takes the rest of keyString after the
                // prefix plus 12 more characters.
                postiWeb.DownloadFile(postiMain.Substring(keyPos2, keyPos1 + keyString.Length - keyPos2 + 12), datFileName);

                var contents = File.ReadAllText(datFileName, Encoding.GetEncoding("iso-8859-1"));
                _postNumberDictionary = ParseContents(contents);
            }
        }

        private static Dictionary<string, string> ParseContents(string contents)
        {
            Dictionary<string, string> parsed = new Dictionary<string, string>();
            foreach (string row in contents.Split(new[] { '\n' }))
            {
                if (string.IsNullOrWhiteSpace(row))
                    continue;

                // Each non-blank row holds a 5-character code at index 13 and a 30-character city
                // field at index 18, with trailing spaces trimmed. A shorter row makes Substring
                // throw, and a duplicate code makes Add throw.
                string key = row.Substring(13, 5);
                string city = row.Substring(18, 30).TrimEnd(new[] { ' ' });

                parsed.Add(key, city);
            }

            return parsed.OrderBy(x => x.Key).ToDictionary(x => x.Key, y => y.Value);
        }

        private static string GetHtml(string url)
        {
            string html = "";

            using (WebClient webClient = new WebClient())
            {
                webClient.Headers.Add("User-Agent: FuturaPlan");
                html = webClient.DownloadString(url);
            }

            return html;
        }
    }
}
