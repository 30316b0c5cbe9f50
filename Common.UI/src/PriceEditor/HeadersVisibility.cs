namespace Common.UI.PriceEditor
{
    /// <summary>
    /// Which headers the price editor's grid shows.
    /// </summary>
    public enum HeadersVisibility
    {
        None,
        Column,
        Row,
        All
    }
}
