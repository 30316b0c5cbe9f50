using System;

namespace Common.Licensing
{
    /// <summary>
    /// The program's licence: checked once at the start, released at the end.
    /// </summary>
    public interface ILicenseService
    {
        /// <summary>
        /// False when the program may not run; the reason has been shown to the user.
        /// </summary>
        bool CheckLicense();

        void ReleaseLicense();

        LicenseStatus GetLicenseStatus();

        LicenseAuthDataParameters GetLicenseAuthDataParameters();

        LicenseAuthDataParameters LicenseAuthDataParameters { get; }

        bool IsFeatureEnabled(Guid featureId);

        void ShowLicenseDetailsDialog();
    }
}
