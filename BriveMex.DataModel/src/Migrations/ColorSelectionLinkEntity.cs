namespace BriveMex.DataModel.Migrations
{
    /// <summary>
    /// The key of the ColorSelectionValueColorLink join table: EF takes the columns it is built from,
    /// in that order.
    /// </summary>
    internal sealed class ColorSelectionLinkEntity<TColor, TLink>
    {
        public ColorSelectionLinkEntity(TColor color_Id, TLink selectionValueColorLink_Id)
        {
            Color_Id = color_Id;
            SelectionValueColorLink_Id = selectionValueColorLink_Id;
        }

        public TColor Color_Id { get; }

        public TLink SelectionValueColorLink_Id { get; }
    }
}
