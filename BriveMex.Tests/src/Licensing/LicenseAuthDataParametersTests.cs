/*
 * Tests how LicenseAuthDataParameters parses text of newline-separated key=value lines.
 * Well-formed lines set the user limits, the check flag and the enabled feature ids, and malformed
 * values leave the defaults in place.
 */
using System;
using Common.Licensing;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.Licensing
{
    [TestClass]
    public class LicenseAuthDataParametersTests
    {
        private static readonly Guid First = Guid.Parse("54751068-b48e-49af-adee-df50dab4ab42");
        private static readonly Guid Second = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");

        [TestMethod]
        public void ParsesUsersFeaturesAndCheckFlag()
        {
            // Lines may end in CRLF or LF; the features key appears twice, and each occurrence
            // adds one id.
            var parameters = new LicenseAuthDataParameters("max_concur_users=5\r\nmax_db_users=12\nlicence_check=False\nfeatures=" + First + "\nfeatures=" + Second + "\n");

            Assert.AreEqual(5, parameters.MaxConcurrentUsers);
            Assert.AreEqual(12, parameters.MaxDatabaseUsers);
            Assert.IsFalse(parameters.LicenseCheck);
            Assert.IsTrue(parameters.IsFeatureEnabled(First));
            Assert.IsTrue(parameters.IsFeatureEnabled(Second));
            // The text has no trial key, and Trial is expected to stay false.
            Assert.IsFalse(parameters.Trial);
        }

        [TestMethod]
        public void MalformedLinesKeepTheDefaults()
        {
            // This text holds a negative number, spaces around the equals sign, a flag that is not
            // a boolean, and a key with no value; each is expected to be ignored. The features
            // value mixes an invalid entry with First.
            var parameters = new LicenseAuthDataParameters("max_db_users=-1\nmax_concur_users = 7\nlicence_check=maybe\nmax_db_users\nfeatures=not-a-guid," + First);

            // Both user limits keep their default of 1.
            Assert.AreEqual(1, parameters.MaxDatabaseUsers);
            Assert.AreEqual(1, parameters.MaxConcurrentUsers);
            Assert.IsTrue(parameters.LicenseCheck);
            // The invalid entry does not stop First from being enabled.
            Assert.IsTrue(parameters.IsFeatureEnabled(First));
            Assert.IsFalse(parameters.IsFeatureEnabled(Guid.Empty));
        }
    }
}
