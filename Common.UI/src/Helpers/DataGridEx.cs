using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Helpers
{
    /// <summary>
    /// Lets the user hide and show a DataGrid's columns from the column headers' context menu.
    /// CanUserHideColumns turns the menu on; a column with IsColumnHidable false is not listed.
    /// Code that changes a grid's columns calls ColumnsChangedExternally so the menu follows.
    /// </summary>
    public static class DataGridEx
    {
        /// <summary>
        /// The scope (e.g. the logged-in user) under which grids' UI settings are kept.
        /// </summary>
        public static string UiSettingsScope { get; set; }

        public static readonly DependencyProperty CanUserHideColumnsProperty = DependencyProperty.RegisterAttached(
            "CanUserHideColumns", typeof(bool), typeof(DataGridEx), new PropertyMetadata(false, CanUserHideColumnsChanged));

        public static readonly DependencyProperty IsColumnHidableProperty = DependencyProperty.RegisterAttached(
            "IsColumnHidable", typeof(bool), typeof(DataGridEx), new PropertyMetadata(true));

        public static bool GetCanUserHideColumns(DependencyObject obj) => (bool)obj.GetValue(CanUserHideColumnsProperty);

        public static void SetCanUserHideColumns(DependencyObject obj, bool value) => obj.SetValue(CanUserHideColumnsProperty, value);

        public static bool GetIsColumnHidable(DependencyObject obj) => (bool)obj.GetValue(IsColumnHidableProperty);

        public static void SetIsColumnHidable(DependencyObject obj, bool value) => obj.SetValue(IsColumnHidableProperty, value);

        private static void CanUserHideColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DataGrid dataGrid)
                ColumnsChangedExternally(dataGrid);
        }

        /// <summary>
        /// Rebuilds the header menu from the grid's columns: one checkable item for each hidable
        /// column, checked while the column is visible.
        /// </summary>
        public static void ColumnsChangedExternally(DataGrid dataGrid)
        {
            if (dataGrid == null)
                return;
            if (!GetCanUserHideColumns(dataGrid))
            {
                SetHeaderContextMenu(dataGrid, null);
                return;
            }

            var menu = new ContextMenu();
            foreach (var column in dataGrid.Columns.Where(GetIsColumnHidable))
            {
                var item = new MenuItem
                {
                    Header = column.Header,
                    IsCheckable = true,
                    IsChecked = column.Visibility == Visibility.Visible
                };
                var target = column;
                item.Checked += (s, e) => target.Visibility = Visibility.Visible;
                item.Unchecked += (s, e) => target.Visibility = Visibility.Collapsed;
                menu.Items.Add(item);
            }
            SetHeaderContextMenu(dataGrid, menu.Items.Count > 0 ? menu : null);
        }

        private static void SetHeaderContextMenu(DataGrid dataGrid, ContextMenu menu)
        {
            var style = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader), dataGrid.ColumnHeaderStyle);
            style.Setters.Add(new Setter(FrameworkElement.ContextMenuProperty, menu));
            dataGrid.ColumnHeaderStyle = style;
        }
    }
}
