namespace Common.Licensing
{
    public enum LicenseStatus
    {
        /// <summary>
        /// No valid licence has been found (yet).
        /// </summary>
        Unlicensed,

        /// <summary>
        /// A valid licence file on this computer.
        /// </summary>
        Local,

        /// <summary>
        /// A seat of the floating licence service.
        /// </summary>
        Floating
    }
}
