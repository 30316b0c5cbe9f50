/*
 * Serves as the base for text pieces, and the implicit conversion lets any piece be used where a
 * string is expected.
 */
namespace BriveMex.CommonLib.Helpers
{
    public abstract class TranslationObject
    {
        public abstract override string ToString();

        public static implicit operator string(TranslationObject obj)
        {
            return obj.ToString();
        }
    }
}
