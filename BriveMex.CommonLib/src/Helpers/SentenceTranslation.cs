/*
 * Joins several translation parts into one sentence, translated at the moment it is turned into
 * text. Parts are separated by single spaces, and every part after the first starts in lower case.
 */
using System.Text;

namespace BriveMex.CommonLib.Helpers
{
    public class SentenceTranslation : TranslationObject
    {
        private readonly TranslationObject[]
            _parts;

        public SentenceTranslation(params TranslationObject[]
            parts)
        {
            _parts = parts;
        }

        public override string
            ToString()
        {
            var sb = new StringBuilder
            ();
            var first = true;

            foreach (var part in _parts)
            {
                string partStr = part.
                    ToString
                ();

                if (!first)
                {
                    sb.Append
                    (' ');
                    // Only the first character is lowered, so "Price list" then "Total" gives
                    // "Price list total". An empty part throws IndexOutOfRangeException.
                    sb.Append
                    (char.ToLower
                    (partStr[0]));
                    if (partStr.Length > 1)
                        sb.Append
                        (partStr,
                            1,
                            partStr.
                                Length - 1
                        );
                }
                else
                {
                    first = false;
                    // This converts part to text a second time instead of reusing partStr.
                    sb.Append
                    (part);
                }
            }

            return sb.ToString
            ();
        }
    }
}
