/*
 * Checks that the licence service from LicenseServiceBuilder refuses, and reports why, in four
 * cases: a floating service that has no licence installed, a floating service that cannot be
 * reached, a missing local licence file, and a local file whose signature fails. Initialize
 * registers recording IMessage and ILogWriter services and creates a fresh temporary folder before
 * each test, and Cleanup unregisters them and deletes the folder. The asserts read back what the
 * service showed and logged through those recorders. The tests that pass an empty or null address
 * expect the local licence, which is read from the folder that Config names.
 */
using System;
using System.IO;
using System.Linq;
using Common.Licensing;
using Common.UI.ServiceLocator;
using FloatingLicenseService;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using ZALRIRO.Common.Utils;

namespace BriveMex.Tests.Licensing
{
    [TestClass]
    public class LicenseServiceTests
    {
        /// <summary>
        /// Every refused licence must report this feature id as disabled, whichever way the refusal
        /// came about.
        /// </summary>
        private static readonly Guid ProjectVersionFeature = Guid.Parse("54751068-b48e-49af-adee-df50dab4ab42");

        /// <summary>
        /// Texts(name) on a recorder returns the text of each recorded call to that member, in call
        /// order; the dialog and error counts below depend on that order.
        /// </summary>
        private CallRecorder<IMessage> _messages;
        private CallRecorder<ILogWriter> _log;
        /// <summary>
        /// Each test gets its own folder, so a licence file written by one test never reaches
        /// another.
        /// </summary>
        private string _licenseFolder;

        [TestInitialize]
        public void Initialize()
        {
            var message = CallRecorder<IMessage>.Create();
            var log = CallRecorder<ILogWriter>.Create();
            _messages = message.Recorder;
            _log = log.Recorder;
            // Registered before any test builds a service, so the service's dialogs and log lines
            // land in these recorders.
            Services.Register(message.Service);
            Services.Register(log.Service);
            // The "N" format gives 32 hex digits with no hyphens, which keeps the folder name
            // unique for every run.
            _licenseFolder = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_licenseFolder);
        }

        [TestCleanup]
        public void Cleanup()
        {
            Services.Unregister<IMessage>();
            Services.Unregister<ILogWriter>();
            // The recursive delete also removes any licence file that a test wrote.
            Directory.Delete(_licenseFolder, true);
        }

        /// <summary>
        /// The folder and the file name "program.lic" tell the local licence where to look; the
        /// local tests write or expect the file there.
        /// </summary>
        private LocalLicenseConfig Config()
        {
            return new LocalLicenseConfig("<AuthenticatedLicenseParameters/>", "http://127.0.0.1:9/auth", _licenseFolder, "program.lic", "evaluation", "waiting");
        }

        [TestMethod]
        public void FloatingLicenseRefusedByServiceHoldsNoSeat()
        {
            // The server writes one line per call it handles; the synchronized wrapper keeps lines
            // written from the server's own threads from interleaving.
            var serverLog = new StringWriter();
            using (var server = new FloatingLicenseServer(TextWriter.Synchronized(serverLog)))
            {
                // The address the started server returns is used as the floating service URL.
                ILicenseService licence = LicenseServiceBuilder.Build(server.Start().ToString(), Config());

                Assert.IsFalse(licence.CheckLicense());
                // No seat was kept, so a second check asks the service again, and releasing sends nothing.
                Assert.IsFalse(licence.CheckLicense());
                // Releasing after two refusals must reach the server with nothing, which the count
                // of two log lines below proves.
                licence.ReleaseLicense();

                // Two lines means one request for each check and none for the release.
                string[] calls = serverLog.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.AreEqual(2, calls.Length);
                // Each request must be a GetOrRenewLicense call that was answered
                // LicenseNotInstalled.
                Assert.IsTrue(calls.All(c => c.StartsWith("GetOrRenewLicense(") && c.EndsWith("-> LicenseNotInstalled")));
                Assert.IsFalse(licence.IsFeatureEnabled(ProjectVersionFeature));
                // With no seat held, the authentication parameters stay at their defaults, so the
                // user count is zero.
                Assert.AreEqual(0, licence.LicenseAuthDataParameters.MaxDatabaseUsers);
                // The property and the method must report the same state.
                Assert.AreEqual(licence.LicenseAuthDataParameters.LicenseCheck, licence.GetLicenseAuthDataParameters().LicenseCheck);
                // Each refused check shows its own dialog, so the same text appears twice.
                CollectionAssert.AreEqual(new[] { "Floating service does not have a valid license installed", "Floating service does not have a valid license installed" }, _messages.Texts("ShowDialog"));
                // Each refusal also writes one error to the log.
                Assert.AreEqual(2, _log.Texts("Error").Length);
            }
        }

        [TestMethod]
        public void UnreachableFloatingServiceRefuses()
        {
            // The test expects nothing to answer at this address, so the check fails to connect
            // and shows exactly one message.
            ILicenseService licence = LicenseServiceBuilder.Build("http://127.0.0.1:1/FloatingLicenseService", Config());

            Assert.IsFalse(licence.CheckLicense());
            Assert.AreEqual(1, _messages.Calls.Count);
            StringAssert.Contains(_messages.Texts("ShowDialog").Single(), "not be reached");
        }

        [TestMethod]
        public void LocalLicenseWithoutLicenceFileRefuses()
        {
            // An empty address selects the local licence.
            ILicenseService licence = LicenseServiceBuilder.Build(string.Empty, Config());

            Assert.IsInstanceOfType(licence, typeof(LocalLicense));
            Assert.IsFalse(licence.CheckLicense());
            Assert.AreEqual(LicenseStatus.Unlicensed, licence.GetLicenseStatus());
            Assert.IsFalse(licence.IsFeatureEnabled(ProjectVersionFeature));
            // The message names the full path of the missing file, so the user can see where the
            // licence is expected.
            StringAssert.Contains(_messages.Texts("ShowDialog").Single(), Path.Combine(_licenseFolder, "program.lic"));
        }

        [TestMethod]
        public void LocalLicenseFileThatDoesNotValidateRefuses()
        {
            // If this file were accepted, its authentication data would grant 50 users and the
            // feature; the signature cannot validate, so the asserts below show that none of that
            // data was used.
            File.WriteAllText(Path.Combine(_licenseFolder, "program.lic"),
                "<AuthenticatedLicense><LicenseKey>ABCD-EFGH</LicenseKey><AuthenticationData>max_db_users=50\nfeatures=" + ProjectVersionFeature + "</AuthenticationData><Signature>AAAA</Signature></AuthenticatedLicense>");
            // A null address also goes to the local file, as the signature message asserted below
            // shows.
            ILicenseService licence = LicenseServiceBuilder.Build(null, Config());

            Assert.IsFalse(licence.CheckLicense());
            Assert.IsFalse(licence.IsFeatureEnabled(ProjectVersionFeature));
            Assert.AreEqual(0, licence.LicenseAuthDataParameters.MaxDatabaseUsers);
            Assert.AreEqual("The license signature is not valid", _messages.Texts("ShowDialog").Single());
        }
    }
}
