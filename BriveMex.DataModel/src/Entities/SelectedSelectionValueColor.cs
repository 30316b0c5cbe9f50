/*
 * Join row giving one color to a selected selection value through a specific color link. The
 * link's LinkedColorRef sets the sort position, and Color.FusionId is the id reported.
 */
namespace BriveMex.DataModel.Entities
{
    public class SelectedSelectionValueColor : ExtendedEntityBase<SelectedSelectionValueColor>
    {
        public virtual int SelectedSelectionValueId { get; set; }

        public virtual SelectedSelectionValue SelectedSelectionValue { get; set; }

        public virtual int ColorLinkId { get; set; }

        public virtual ColorLink ColorLink { get; set; }

        public virtual int ColorId { get; set; }

        public virtual Color Color { get; set; }

    }
}
