namespace Infralution.Licensing.ASP
{
    /// <summary>
    /// Enumeration of encoding methods for a 128 bit binary data with a checksum
    /// </summary>
    public enum TextEncoding
    {
        /// <summary>
        /// Hex encoding (converts to 36 byte strings)
        /// </summary>
        Hex,
        /// <summary>
        /// Base 32 encoding (converts to 29 character strings which are easier to read)
        /// </summary>
        Base32
    }
}
