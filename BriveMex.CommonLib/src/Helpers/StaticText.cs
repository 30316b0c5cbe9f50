/*
 * Holds fixed text that comes back unchanged in any language, so literal words can sit among
 * translated parts.
 */
using BriveMex.DataModel.Entities;

namespace BriveMex.CommonLib.Helpers
{
    public class StaticText : TranslationObject
    {
        private string _text;
        public StaticText(string text)
        {
            _text = text;
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
