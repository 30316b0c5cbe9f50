namespace Infralution.Licensing.ASP
{
    /// <summary>
    /// Enumeration of status codes to indicate the validity of a license
    /// and if a license is not valid, why not.
    /// </summary>
    public enum AuthenticatedLicenseStatus
    {
        /// <summary>
        /// The license has not yet been validated
        /// </summary>
        Unvalidated,

        /// <summary>
        /// The license is not authenticated - as a result no further checks are performed
        /// </summary>
        Unauthenticated,

        /// <summary>
        /// The license validated OK
        /// </summary>
        Valid,

        /// <summary>
        /// The license key is valid but not for this computer
        /// </summary>
        InvalidComputer,

        /// <summary>
        /// The license key is valid but not for this product
        /// </summary>
        InvalidProduct,

        /// <summary>
        /// The license key is not valid
        /// </summary>
        InvalidKey,

        /// <summary>
        /// The license signature is not valid
        /// </summary>
        InvalidSignature

    }
}
