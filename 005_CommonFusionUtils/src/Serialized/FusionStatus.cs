namespace Common.FusionUtils.Serialized
{
    public enum FusionStatus
    {
        /// <summary>
        /// Opened is 0, the default value of any FusionStatus field.
        /// </summary>
        Opened,
    }
}
