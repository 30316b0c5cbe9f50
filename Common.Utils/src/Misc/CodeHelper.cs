using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

namespace Common.Utils.Misc
{
    public static class CodeHelper
    {
        /// <summary>
        /// Runs action, and again after a failure, up to attempts runs in all with delay between
        /// them; the last failure is thrown on.
        /// </summary>
        public static void RepeatOnFailure(Action action, int attempts = 3, int delayMilliseconds = 100)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception) when (attempt < attempts)
                {
                    Thread.Sleep(delayMilliseconds);
                }
            }
        }

        /// <summary>
        /// The regular expression of pattern, or null when the pattern is empty or not valid.
        /// </summary>
        public static Regex GetRegexOrNull(string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                return null;
            }
            try
            {
                return new Regex(pattern);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts text to T through T's type converter, in the current culture; Nullable types
        /// take an empty text as null.
        /// </summary>
        public static T ChangeType<T>(string value)
        {
            var type = typeof(T);
            if (string.IsNullOrEmpty(value) && (!type.IsValueType || Nullable.GetUnderlyingType(type) != null))
            {
                return type == typeof(string) ? (T)(object)value : default(T);
            }
            var converter = TypeDescriptor.GetConverter(type);
            return (T)converter.ConvertFromString(null, CultureInfo.CurrentCulture, value);
        }
    }
}
