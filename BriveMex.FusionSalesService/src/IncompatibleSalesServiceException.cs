using System;

namespace BriveMex.FusionSalesService
{
    /// <summary>
    /// The sales service answered with a version outside the range this program supports.
    /// </summary>
    public class IncompatibleSalesServiceException : Exception
    {
        public Version MinVersion { get; }
        public Version MaxVersion { get; }
        public Version ServiceVersion { get; }

        public IncompatibleSalesServiceException(string message, Version minVersion, Version maxVersion, Version serviceVersion)
            : base(message)
        {
            MinVersion = minVersion;
            MaxVersion = maxVersion;
            ServiceVersion = serviceVersion;
        }
    }
}
