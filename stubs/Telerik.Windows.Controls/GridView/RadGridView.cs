// Stand-in for Telerik UI for WPF's RadGridView, which no registry here serves.
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>The grid.</summary>
    public class RadGridView : GridViewDataControl
    {
        public bool ShowGroupPanel { get; set; } = true;
    }
}
