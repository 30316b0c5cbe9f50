namespace Common.FusionUtils.Serialized
{
    public enum FusionStatus
    {
        /// <summary>
        /// Sent when Fusion has opened with a file of the main program to run; the main program
        /// then stops waiting. It is 0, the default value of any FusionStatus field.
        /// </summary>
        AllSelectionsSent,
    }
}
