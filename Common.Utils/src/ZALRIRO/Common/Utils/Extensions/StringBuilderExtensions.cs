using System;
using System.Text;

namespace ZALRIRO.Common.Utils.Extensions
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends format filled with toString(value) when include(value) holds, with ", " before
        /// it unless isFirst; isFirst is false after anything is appended.
        /// </summary>
        public static StringBuilder AppendFormatWithCommas<T>(this StringBuilder sb, T value, ref bool isFirst, Func<T, bool> include, string format, Func<T, string> toString)
        {
            if (!include(value))
            {
                return sb;
            }
            if (!isFirst)
            {
                sb.Append(", ");
            }
            sb.AppendFormat(format, toString(value));
            isFirst = false;
            return sb;
        }
    }
}
