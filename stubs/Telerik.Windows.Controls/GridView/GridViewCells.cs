// Stand-in for Telerik UI for WPF's grid rows and cells (GridViewRowItem, GridViewRow, GridViewCell...), which no registry here serves.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>A cell of a grid row.</summary>
    public abstract class GridViewCellBase : ContentControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(object), typeof(GridViewCellBase), new PropertyMetadata(null));

        public GridViewColumn Column { get; internal set; }

        public GridViewRowItem ParentRow => this.ParentOfType<GridViewRowItem>();

        /// <summary>What the cell shows.</summary>
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }

    /// <summary>A cell of a grid row: one column's value of the row's item.</summary>
    public class GridViewCell : GridViewCellBase
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var grid = this.ParentOfType<GridViewDataControl>();
            if (grid != null)
            {
                grid.CurrentCell = this;
                if (grid.SelectionUnit != GridViewSelectionUnit.FullRow)
                    grid.SelectCellByUser(this, Keyboard.Modifiers);
            }
        }
    }

    /// <summary>A cell that spans the equal values of neighbouring cells.</summary>
    public class GridViewMergedCell : GridViewCellBase
    {
    }

    /// <summary>A data row: a cell per column, and the hierarchy child shown under it when expanded.</summary>
    public class GridViewRow : GridViewRowItem
    {
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(GridViewRow), new PropertyMetadata(false, (d, e) => ((GridViewRow)d).Build()));

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        internal void Build()
        {
            var grid = GridViewDataControl;
            var cells = new StackPanel { Orientation = Orientation.Horizontal };
            if (grid != null)
            {
                foreach (var column in grid.Columns)
                {
                    if (!column.IsVisible)
                        continue;
                    var cell = new GridViewCell { Column = column, DataContext = Item, Value = column.GetCellContent(Item) };
                    if (column.CellStyle != null)
                        cell.Style = column.CellStyle;
                    if (column.CellTemplate != null)
                    {
                        cell.ContentTemplate = column.CellTemplate;
                        cell.Content = Item;
                    }
                    else
                    {
                        cell.Content = cell.Value;
                    }
                    // Only absolute widths reach the cells, so Auto and star columns size each
                    // cell to its own content and cells in one column may differ in width, unlike
                    // Telerik, where columns share one width and star columns divide the grid's
                    // space.
                    if (column.Width.IsAbsolute)
                        cell.Width = column.Width.Value;
                    cells.Children.Add(cell);
                }
            }
            if (IsExpanded && grid?.HierarchyChildTemplate != null)
            {
                var panel = new StackPanel();
                panel.Children.Add(cells);
                panel.Children.Add(new ContentPresenter { Content = Item, ContentTemplate = grid.HierarchyChildTemplate });
                Content = panel;
            }
            else
            {
                Content = cells;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // The row is selected on mouse-up whatever SelectionUnit is, so in Cell unit a click
            // selects both the cell and its row, whereas Telerik's Cell unit selects only the
            // cell.
            GridViewDataControl?.SelectRowByUser(this, Keyboard.Modifiers);
        }
    }

    /// <summary>A cell of a grid: its item and its column.</summary>
    public class GridViewCellInfo : IEquatable<GridViewCellInfo>
    {
        public GridViewCellInfo(object item, GridViewColumn column)
        {
            Item = item;
            Column = column;
        }

        public GridViewCellInfo(GridViewCell cell)
            : this(cell.DataContext, cell.Column)
        {
        }

        public object Item { get; }

        public GridViewColumn Column { get; }

        public bool Equals(GridViewCellInfo other) => other != null && Equals(Item, other.Item) && ReferenceEquals(Column, other.Column);

        public override bool Equals(object obj) => Equals(obj as GridViewCellInfo);

        public override int GetHashCode() => (Item?.GetHashCode() ?? 0) ^ (Column?.GetHashCode() ?? 0);
    }
}
