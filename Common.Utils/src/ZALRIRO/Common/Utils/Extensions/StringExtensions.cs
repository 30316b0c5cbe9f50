using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ZALRIRO.Common.Utils.Extensions
{
    public static class StringExtensions
    {
        // The characters Windows refuses in a file name, whatever the machine this runs on.
        private static readonly HashSet<char> _invalidFileNameChars =
            new HashSet<char>("<>:\"/\\|?*".Concat(Enumerable.Range(0, 32).Select(x => (char)x)).Concat(Path.GetInvalidFileNameChars()));

        /// <summary>
        /// string.Format in the current culture; with no arguments the text is returned as it is,
        /// so braces in it need no escaping.
        /// </summary>
        public static string FormatEx(this string format, params object[] args)
        {
            if (format == null || args == null || args.Length == 0)
            {
                return format;
            }
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        /// <summary>
        /// Returns value when no name in existingNames equals it; otherwise the first free
        /// "value (2)", "value (3)", ... A null list counts as empty.
        /// </summary>
        public static string MakeUnique(this string value, IEnumerable<string> existingNames, bool ignoreCase = true)
        {
            var comparer = ignoreCase ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture;
            var names = new HashSet<string>((existingNames ?? Enumerable.Empty<string>()).Where(x => x != null), comparer);
            if (value == null || !names.Contains(value))
            {
                return value;
            }

            for (var i = 2; ; i++)
            {
                var candidate = $"{value} ({i})";
                if (!names.Contains(candidate))
                {
                    return candidate;
                }
            }
        }

        /// <summary>
        /// Keeps only the digits and '-' characters, e.g. "-1 234,50 €" gives "-123450".
        /// </summary>
        public static string RemoveAllButNumbersAndDash(this string value)
        {
            if (value == null)
            {
                return null;
            }
            return new string(value.Where(c => char.IsDigit(c) || c == '-').ToArray());
        }

        /// <summary>
        /// Replaces each character that is not allowed in a Windows file name with '_'.
        /// </summary>
        public static string GetSafeFilename(this string fileName)
        {
            if (fileName == null)
            {
                return null;
            }
            var builder = new StringBuilder(fileName.Length);
            foreach (var c in fileName)
            {
                builder.Append(_invalidFileNameChars.Contains(c) ? '_' : c);
            }
            return builder.ToString();
        }
    }
}
