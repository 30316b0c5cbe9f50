// Stand-in for Infralution's AuthenticatedLicenseProvider, which no registry here serves.
// It reads and checks licence files, and holds no way to verify the vendor's signatures: no licence it reads is valid.
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Infralution.Licensing.ASP;

namespace Infralution.Licensing.WPF
{
    /// <summary>
    /// Reads a licence file (an XML document with the elements LicenseKey, AuthenticationData and
    /// Signature) and checks it against the product's licence parameters.
    /// </summary>
    public class AuthenticatedLicenseProvider
    {
        private readonly string _licenseParameters;

        public AuthenticatedLicenseProvider(string licenseParameters)
        {
            _licenseParameters = licenseParameters ?? throw new ArgumentNullException(nameof(licenseParameters));
        }

        /// <summary>
        /// Null when the file does not exist; otherwise the licence with the status of its check.
        /// </summary>
        public AuthenticatedLicense GetLicense(string licenseFile)
        {
            if (!File.Exists(licenseFile))
            {
                return null;
            }

            AuthenticatedLicense license;
            try
            {
                XElement root = XDocument.Load(licenseFile).Root;
                license = new AuthenticatedLicense((string)root.Element("LicenseKey"), (string)root.Element("AuthenticationData"), (string)root.Element("Signature"));
            }
            catch (XmlException)
            {
                return new AuthenticatedLicense(null, null, null) { Status = AuthenticatedLicenseStatus.InvalidKey };
            }

            ValidateLicense(license);
            return license;
        }

        public AuthenticatedLicenseStatus ValidateLicense(AuthenticatedLicense license)
        {
            if (string.IsNullOrWhiteSpace(license.LicenseKey))
            {
                license.Status = AuthenticatedLicenseStatus.InvalidKey;
            }
            else if (string.IsNullOrEmpty(license.AuthenticationData) || string.IsNullOrEmpty(license.Signature))
            {
                license.Status = AuthenticatedLicenseStatus.Unauthenticated;
            }
            else
            {
                // The signature is made with the vendor's private key; this stand-in has nothing to verify it with.
                license.Status = AuthenticatedLicenseStatus.InvalidSignature;
            }

            return license.Status;
        }
    }
}
