/*
 * Grid splitter that, on double-click, collapses the grid column to its left or brings it back.
 * Only a vertically stretched splitter that has an element in the same row of the previous column
 * reacts. The width it had before collapsing is kept in a static map keyed by column index.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Common.UI
{
    public class GridSplitterWithCollapse : GridSplitter
    {
        /// <summary>
        /// Static, so the saved widths are shared by every splitter in every grid and keyed only by
        /// column index.
        /// </summary>
        private static readonly Dictionary<int, GridLength> _columnWidths = new Dictionary<int, GridLength>();

        public GridSplitterWithCollapse() { }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            var grid = Parent as Grid;
            if (grid == null) return;
            if (VerticalAlignment == VerticalAlignment.Stretch)
            {
                var columnIndex = Grid.GetColumn(this);
                var rowIndex = Grid.GetRow(this);
                if (columnIndex > 0 && grid.Children.Cast<UIElement>().FirstOrDefault(
                        o => Grid.GetRow(o) == rowIndex && Grid.GetColumn(o) == columnIndex - 1) is { } elementLeft)
                {
                    var columnDefinition = grid.ColumnDefinitions[columnIndex - 1];
                    // A visible column is remembered and set to zero; a collapsed one gets its
                    // saved width back, or Auto if none was saved.
                    if (columnDefinition.ActualWidth > 0)
                    {
                        _columnWidths[columnIndex - 1] = columnDefinition.Width;
                        columnDefinition.Width = new GridLength(0);
                    }
                    else
                    {
                        if (_columnWidths.ContainsKey(columnIndex - 1))
                            columnDefinition.Width = _columnWidths[columnIndex - 1];
                        else
                            columnDefinition.Width = new GridLength(0, GridUnitType.Auto);
                    }
                }
            }
        }
    }
}
