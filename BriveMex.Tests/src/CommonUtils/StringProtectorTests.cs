/*
 * Checks that each of StringProtector's two pairs of methods decrypts what it encrypted.
 */
using Common.Utils;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUtils
{
    [TestClass]
    public class StringProtectorTests
    {
        [TestMethod]
        public void EncryptedTextDecryptsToTheOriginal()
        {
            // The text includes a non-ASCII letter, so the round trip covers more than plain
            // ASCII.
            var encrypted = StringProtector.Encrypt("sälasana-123");

            // Encrypt must change the text, not just pass it through.
            Assert.AreNotEqual("sälasana-123", encrypted);
            Assert.AreEqual("sälasana-123", StringProtector.Decrypt(encrypted));
        }

        [TestMethod]
        [TestCategory("WindowsDesktop")]
        public void LocalEncryptionUsesTheUsersDataProtection()
        {
            // DPAPI exists only on Windows.
            var encrypted = StringProtector.EncryptLocal("remembered");

            Assert.AreEqual("remembered", StringProtector.DecryptLocal(encrypted));
            // Empty input stays empty rather than being encrypted.
            Assert.AreEqual(string.Empty, StringProtector.EncryptLocal(string.Empty));
        }
    }
}
