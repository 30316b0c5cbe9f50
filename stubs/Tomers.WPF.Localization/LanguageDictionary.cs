// Stand-in for Tomers.WPF.Localization's LanguageDictionary, which no registry here serves.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Tomers.WPF.Localization
{
    /// <summary>
    /// A language's translations, keyed by an element's uid and the translated property's name.
    /// Translate gives the current dictionary's entry, else the default the caller gives.
    /// </summary>
    public class LanguageDictionary
    {
        private readonly Dictionary<string, object> _entries = new Dictionary<string, object>();

        public static LanguageDictionary Current { get; set; } = new LanguageDictionary(CultureInfo.CurrentUICulture);

        public CultureInfo Culture { get; }

        public LanguageDictionary(CultureInfo culture)
        {
            Culture = culture;
        }

        public void Add(string uid, string vid, object value)
        {
            _entries[uid + "." + vid] = value;
        }

        public object Translate(string uid, string vid, object defaultValue = null, Type type = null)
        {
            if (uid != null && _entries.TryGetValue(uid + "." + vid, out var value))
                return value;
            return defaultValue;
        }

        public string Translate(string uid, string vid, string defaultValue)
        {
            var value = Translate(uid, vid, defaultValue, typeof(string));
            return value as string ?? (value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public T Translate<T>(string uid, string vid, object defaultValue = null)
        {
            var value = Translate(uid, vid, defaultValue, typeof(T));
            return value is T t ? t : value == null ? default : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
