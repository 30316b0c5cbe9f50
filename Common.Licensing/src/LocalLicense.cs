/*
 * Checks the licence file on this computer and keeps the result as instance state that the other
 * members read. CheckLicense clears that state, loads the file through the licensing library with
 * the configured parameters, and on success stores the licence and the parameters parsed from its
 * authentication data. On failure it logs the reason, shows it in an error dialog and returns
 * false. Until a check succeeds, or after ReleaseLicense, the status reads Unlicensed, every
 * feature reads disabled and the parameters fall back to defaults, so CheckLicense must run before
 * any of these report a licence.
 */
using Common.UI.ServiceLocator;
using Common.UI.Windows;
using Infralution.Licensing.ASP;
using Infralution.Licensing.WPF;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using Tomers.WPF.Localization;

namespace Common.Licensing
{
    /// <summary>
    /// The licence installed on this computer: the licence file in the configured folder, checked by
    /// the licensing library against the product's licence parameters. Its limits and features come
    /// from the authentication data of the checked licence.
    /// </summary>
    public class LocalLicense : ILicenseService
    {
        private readonly LocalLicenseConfig _config;
        private readonly ILogger _logger;
        private readonly IMessage _message;

        /// <summary>
        /// Set and cleared together with the parameters below, so both are null or both are set.
        /// </summary>
        private AuthenticatedLicense _license;
        private LicenseAuthDataParameters _licenseAuthDataParameters;

        /// <summary>
        /// The logger may be null.
        /// </summary>
        public LocalLicense(LocalLicenseConfig config, ILogger logger, IMessage message)
        {
            _config = config ?? throw new ArgumentNullException(nameof(config));
            _logger = logger;
            _message = message ?? throw new ArgumentNullException(nameof(message));
        }

        private string LicenseFile
        {
            get { return Path.Combine(_config.LicenseFolder, _config.LicenseFileName); }
        }

        public bool CheckLicense()
        {
            // Cleared first so that a failed re-check leaves this instance unlicensed instead of
            // keeping an earlier licence.
            _license = null;
            _licenseAuthDataParameters = null;

            // A new provider is made for each check, reading the path that LicenseFile builds from
            // the configured folder and file name.
            var license = new AuthenticatedLicenseProvider(_config.LicenseParameters).GetLicense(LicenseFile);
            // A null result is reported as a missing file, with the path appended so the user sees
            // where it was looked for.
            if (license == null)
            {
                return Refuse(LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.LicenseFileNotFound", "Text", "No license is installed on this computer. The license file was not found: ") + LicenseFile);
            }

            // Any status other than Valid is refused with a message for that status.
            if (license.Status != AuthenticatedLicenseStatus.Valid)
            {
                return Refuse(TranslateLicenseStatus(license.Status));
            }

            // Stored only after the status check, so a stored licence always had status Valid.
            _license = license;
            _licenseAuthDataParameters = new LicenseAuthDataParameters(license.AuthenticationData);
            return true;
        }

        /// <summary>
        /// A local licence holds nothing on a server; releasing only forgets the checked licence.
        /// </summary>
        public void ReleaseLicense()
        {
            _license = null;
            _licenseAuthDataParameters = null;
        }

        public LicenseStatus GetLicenseStatus()
        {
            return _license == null ? LicenseStatus.Unlicensed : LicenseStatus.Local;
        }

        public LicenseAuthDataParameters GetLicenseAuthDataParameters()
        {
            // Returns the property, so callers get the defaults instead of null when unlicensed.
            return LicenseAuthDataParameters;
        }

        /// <summary>
        /// Without a checked licence: check on, no users, no features.
        /// </summary>
        public LicenseAuthDataParameters LicenseAuthDataParameters
        {
            // A new default instance is made on each call while no licence is checked.
            get { return _licenseAuthDataParameters ?? new LicenseAuthDataParameters(true, 0, 0, false); }
        }

        public bool IsFeatureEnabled(Guid featureId)
        {
            // Tests the field rather than the property, so with no licence every feature is off,
            // whatever the defaults hold.
            return _licenseAuthDataParameters != null && _licenseAuthDataParameters.IsFeatureEnabled(featureId);
        }

        public void ShowLicenseDetailsDialog()
        {
            if (_license == null)
            {
                _message.ShowDialog(LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.NoLicense", "Text", "No valid license is installed"));
                return;
            }

            var parameters = LicenseAuthDataParameters;
            _message.ShowDialog(string.Format(LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.LocalLicenseDetails", "Text", "License key: {0}\nDatabase users: {1}\nConcurrent users: {2}"),
                _license.LicenseKey, parameters.MaxDatabaseUsers, parameters.MaxConcurrentUsers));
        }

        /// <summary>
        /// Logs only when a logger was given, and returns false so CheckLicense can return the
        /// result directly.
        /// </summary>
        private bool Refuse(string message)
        {
            _logger?.LogError(message);
            _message.ShowDialog(message, MessageType.Error);
            return false;
        }

        private static string TranslateLicenseStatus(AuthenticatedLicenseStatus status)
        {
            switch (status)
            {
                case AuthenticatedLicenseStatus.Unauthenticated:
                    return LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.LicenseStatus.Unauthenticated", "Text", "The license has not been authenticated");

                case AuthenticatedLicenseStatus.InvalidComputer:
                    return LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.LicenseStatus.InvalidComputer", "Text", "The license is not valid for this computer");

                case AuthenticatedLicenseStatus.InvalidProduct:
                    return LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.LicenseStatus.InvalidProduct", "Text", "The license is not valid for this product");

                case AuthenticatedLicenseStatus.InvalidKey:
                    return LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.LicenseStatus.InvalidKey", "Text", "The license key is not valid");

                case AuthenticatedLicenseStatus.InvalidSignature:
                    return LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.LicenseStatus.InvalidSignature", "Text", "The license signature is not valid");

                // Also covers Valid and any status not listed above.
                default:
                    return LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.LicenseStatus.Unvalidated", "Text", "The license could not be validated");
            }
        }
    }
}
