// Stand-in for Telerik UI for WPF's GridViewRowItem (a grid row), which no registry here serves.
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>A row of a grid: its item and whether it is selected.</summary>
    public abstract class GridViewRowItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(GridViewRowItem), new PropertyMetadata(false));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public object Item { get; internal set; }

        public GridViewDataControl GridViewDataControl { get; internal set; }
    }

}
