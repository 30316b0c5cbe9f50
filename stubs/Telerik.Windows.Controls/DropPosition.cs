// Stand-in for Telerik UI for WPF's DropPosition (where a dragged item lands relative to the item under it), which no registry here serves.
namespace Telerik.Windows.Controls
{
    public enum DropPosition
    {
        Before,
        Inside,
        After
    }
}
