namespace Common.Utils.Security
{
    public static class StringSecurityExtensions
    {
        /// <summary>
        /// The text encrypted by StringProtector; StringProtector.Decrypt gives it back.
        /// </summary>
        public static string Encrypt(this string plainText)
        {
            return StringProtector.Encrypt(plainText);
        }
    }
}
