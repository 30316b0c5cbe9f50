// Stand-in for Infralution's AuthenticatedLicense, which no registry here serves.
using Infralution.Licensing.ASP;

namespace Infralution.Licensing.WPF
{
    /// <summary>
    /// A licence read from a licence file: its key, the data the authentication server added to it,
    /// and the status the provider's check gave it.
    /// </summary>
    public class AuthenticatedLicense
    {
        public AuthenticatedLicense(string licenseKey, string authenticationData, string signature)
        {
            LicenseKey = licenseKey;
            AuthenticationData = authenticationData;
            Signature = signature;
        }

        public string LicenseKey { get; }

        public string AuthenticationData { get; }

        public string Signature { get; }

        public AuthenticatedLicenseStatus Status { get; internal set; } = AuthenticatedLicenseStatus.Unvalidated;
    }
}
