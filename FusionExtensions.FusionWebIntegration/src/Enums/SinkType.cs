namespace FusionExtensions.FusionWebIntegration
{
    /// <summary>
    /// The values index the rows of AldavexInfo.SinkDimensions, so the member order follows those
    /// rows.
    /// </summary>
    public enum SinkType
    {
        Steeltop,
        ASeven,
        CSevenL,
        ESevenL,
        FSevenL,
        KSeven,
        LSeven,
        CSevenR,
        ESevenR,
        FSevenR,
        MSeven,
        NSeven
    }
}
