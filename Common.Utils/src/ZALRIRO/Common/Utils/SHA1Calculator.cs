using System.Security.Cryptography;
using System.Text;

namespace ZALRIRO.Common.Utils
{
    public static class SHA1Calculator
    {
        /// <summary>
        /// The SHA-1 of the text's UTF-8 bytes as 40 upper-case hex digits; null for null.
        /// </summary>
        public static string CalculateHash(string text)
        {
            if (text == null)
            {
                return null;
            }
            return System.Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
