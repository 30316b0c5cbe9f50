/*
 * Picks the license implementation from configuration. A null or empty floating service URI yields
 * a LocalLicense built from the local config plus located logger and message services. Any other
 * URI yields a FloatingLicense that uses the config's SilentWaitingMonitorKey as its monitor
 * password. LocalLicenseConfig carries six settings and rejects null for each one, while empty
 * strings pass.
 */
using Common.UI.ServiceLocator;
using ZALRIRO.Common.Utils;
using Microsoft.Extensions.Logging;

namespace Common.Licensing
{
    public static class LicenseServiceBuilder
    {
        public static ILicenseService Build(string floatingLicenseServiceUri, LocalLicenseConfig localLicenseConfig)
        {
            // Both branches read localLicenseConfig, so it must be non-null even when a floating
            // license is chosen; the logger comes from TryGet, the message service from Get.
            return string.IsNullOrEmpty(floatingLicenseServiceUri) ?
                new LocalLicense(localLicenseConfig, 
                                 Services.TryGet<ILogger>(),
                                 Services.Get<IMessage>()) :
                new FloatingLicense(floatingLicenseServiceUri, localLicenseConfig.SilentWaitingMonitorKey);
        }
    }

    public class LocalLicenseConfig
    {
        public string LicenseParameters { get; private set; }
        public string LicenseAuthenticationUri { get; private set; }
        public string LicenseFolder { get; private set; }
        public string LicenseFileName { get; private set; }
        public string EvaluationMonitorKey { get; private set; }
        public string SilentWaitingMonitorKey { get; private set; }


        public LocalLicenseConfig(
            string licenseParameters,
            string licenseAuthenticationUri,
            string licenseFolder,
            string licenseFileName,
            string evaluationMonitorKey,
            string silentWaitingMonitorKey)
        {
            // Every setting is required: a null throws ArgumentNullException naming that
            // parameter, and the checks run in this order.
            LicenseParameters = licenseParameters ?? throw new System.ArgumentNullException(nameof(licenseParameters));
            LicenseAuthenticationUri = licenseAuthenticationUri ?? throw new System.ArgumentNullException(nameof(licenseAuthenticationUri));
            LicenseFolder = licenseFolder ?? throw new System.ArgumentNullException(nameof(licenseFolder));
            LicenseFileName = licenseFileName ?? throw new System.ArgumentNullException(nameof(licenseFileName));
            EvaluationMonitorKey = evaluationMonitorKey ?? throw new System.ArgumentNullException(nameof(evaluationMonitorKey));
            SilentWaitingMonitorKey = silentWaitingMonitorKey ?? throw new System.ArgumentNullException(nameof(silentWaitingMonitorKey));
        }
    }
}
