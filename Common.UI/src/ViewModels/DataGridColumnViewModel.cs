using System.Windows.Controls;
using System.Windows.Data;

namespace Common.UI.ViewModels
{
    /// <summary>
    /// Describes a grid column of the object selector: what it binds, its header, width and filter.
    /// </summary>
    public class DataGridColumnViewModel
    {
        public Binding Binding { get; set; }

        public string Header { get; set; }

        /// <summary>The property path the column's filter reads.</summary>
        public string FilterField { get; set; }

        /// <summary>The column's filter; null gives no filter.</summary>
        public FilteringDataGrid.FilterType? FilterType { get; set; }

        public DataGridLength Width { get; set; } = DataGridLength.Auto;

        /// <summary>Makes the grid column this describes.</summary>
        public DataGridColumn CreateColumn(bool readOnly)
        {
            var column = new DataGridTextColumn
            {
                Binding = Binding,
                Header = Header,
                Width = Width,
                IsReadOnly = readOnly,
                SortMemberPath = FilterField
            };
            FilteringDataGrid.SetFilterField(column, FilterField);
            FilteringDataGrid.SetFilterType(column, FilterType ?? FilteringDataGrid.FilterType.None);
            return column;
        }
    }
}
