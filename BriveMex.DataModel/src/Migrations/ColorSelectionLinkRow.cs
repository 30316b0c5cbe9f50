namespace BriveMex.DataModel.Migrations
{
    /// <summary>
    /// The columns of the ColorSelectionValueColorLink join table. It stands where a migration would
    /// use an anonymous type: EF names each column after its property.
    /// </summary>
    internal sealed class ColorSelectionLinkRow<TColor, TLink>
    {
        public ColorSelectionLinkRow(TColor color_Id, TLink selectionValueColorLink_Id)
        {
            Color_Id = color_Id;
            SelectionValueColorLink_Id = selectionValueColorLink_Id;
        }

        public TColor Color_Id { get; }

        public TLink SelectionValueColorLink_Id { get; }
    }
}
