/*
 * Holds one translatable text, looked up by Uid and Vid in the current language dictionary each
 * time it becomes a string, with the stored default text passed as the fallback.
 */
using Tomers.WPF.Localization;

namespace BriveMex.CommonLib.Helpers
{
    public class SingleTranslation : TranslationObject
    {
        private string _defaultText;
        public string Uid { get; }
        public string Vid { get; }

        public SingleTranslation(string uid, string vid, string defaultText)
        {
            Uid = uid;
            Vid = vid;
            _defaultText = defaultText;
        }

        public override string ToString()
        {
            return LanguageDictionary.Current.Translate<string>(Uid, Vid, _defaultText);
        }
    }
}
