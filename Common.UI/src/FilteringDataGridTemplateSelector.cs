/*
 * Picks the filter editor template for a DataGrid column header from the filter type attached to
 * its column, and for checkbox filters also fills the header's list of possible filter values.
 * SelectTemplate walks up from the container to the header and its column, then returns one of the
 * three template properties. For checkbox columns it first calls SetupCheckboxFiltering. With the
 * path "AUTO", the values are gathered from the grid's own rows once the grid is loaded and again
 * whenever its ItemsSource changes. Any other path is bound one-way against the grid's
 * DataContext.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Common.UI.Helpers;
using Common.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

// ReSharper disable once CheckNamespace
namespace Common.UI
{
    public class FilteringDataGridTemplateSelector: DataTemplateSelector
    {
        public DataTemplate TextTemplate { get; set; }

        public DataTemplate CheckboxTemplate { get; set; }

        public DataTemplate DateTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The container sits somewhere inside the header, so the search goes up the visual
            // tree; outside a header no template is chosen.
            var header = UIHelper.TryFindParent<DataGridColumnHeader>(container);
            if (header == null) return null;

            var column = header.Column;
            if (column == null) return null;

            var filterType = FilteringDataGrid.GetFilterType(column);
            switch (filterType)
            {
                case FilteringDataGrid.FilterType.Text: return TextTemplate;
                case FilteringDataGrid.FilterType.Checkboxes:
                    // This runs before the template is returned, so the header has its possible
                    // values in place when the checkbox template uses them.
                    SetupCheckboxFiltering(column, header);
                    return CheckboxTemplate;
                case FilteringDataGrid.FilterType.Date: return DateTemplate;
                default: return null;
            }
        }


        private static void SetupCheckboxFiltering(DataGridColumn column, DataGridColumnHeader dataGridColumnHeader)
        {
            var dataGrid = UIHelper.TryFindParent<DataGrid>(dataGridColumnHeader);
            var possibleFilterValuesPath = FilteringDataGrid.GetPossibleFilterValuesPath(column);
            // "AUTO" is a marker for deriving the values from the rows, not a binding path.
            if (possibleFilterValuesPath == "AUTO")
            {
                // Handler to update the items source if the DataGrid itemsource gets updated
                DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
                if (dpd != null)
                {
                    // The lambda captures the grid, column and header, and the grid's Unloaded
                    // handler detaches it again from the descriptor.
                    EventHandler handler = (sender, args) => DataGridItemsSourceChanged(dataGrid, column, dataGridColumnHeader);
                    dpd.AddValueChanged(dataGrid, handler);
                    dataGrid.Unloaded += (sender, args) => { dpd.RemoveValueChanged(dataGrid, handler); };
                }
                // If the grid is already loaded the values are built at once; otherwise a one-shot
                // Loaded handler removes itself and builds them on first load.
                if (dataGrid.IsLoaded)
                {
                    DataGridItemsSourceChanged(dataGrid, column, dataGridColumnHeader);
                }
                else
                {
                    RoutedEventHandler loadedHandler = null;
                    loadedHandler = (sender, args) =>
                    {
                        dataGrid.Loaded -= loadedHandler;
                        DataGridItemsSourceChanged(dataGrid, column, dataGridColumnHeader);
                    };
                    dataGrid.Loaded += loadedHandler;
                }
            }
            else
            {
                // The source is the DataContext as it is at this moment, read one-way into the
                // header's PossibleFilterValues.
                var binding = new Binding(possibleFilterValuesPath) { Source = dataGrid.DataContext, Mode = BindingMode.OneWay };
                dataGridColumnHeader.SetBinding(FilteringDataGrid.PossibleFilterValuesProperty, binding);
            }
        }

        /// <summary>
        /// Any missing piece returns early and leaves the header's current values as they are.
        /// </summary>
        private static void DataGridItemsSourceChanged(DataGrid? dataGrid, DataGridColumn? column, DataGridColumnHeader dataGridColumnHeader)
        {
            if (dataGrid == null) return;
            if (dataGridColumnHeader == null) return;
            if (column == null) return;
            if (dataGrid.ItemsSource == null) return;

            // Each row's filter field is read through a property path; null adds nothing, a
            // collection other than a string adds each element, and anything else adds itself.
            // Rows with tags ["a","b"] and ["b"] give a, b, b.
            var values = dataGrid.ItemsSource.Cast<object>().SelectMany(
                o =>
                    {
                        var value = OldReflectionHelper.GetSubPropertyValue(o, FilteringDataGrid.GetFilterField(column));
                        if (value == null)
                            return new List<object>();
                        return (value is IEnumerable && !(value is string)) ? ((IEnumerable)value).Cast<object>() : new[] { value };
                    });

            // Nulls and values whose text is blank are dropped, duplicates removed and the rest
            // sorted by default comparison, so a, b, b becomes [a, b].
            FilteringDataGrid.SetPossibleFilterValues(dataGridColumnHeader, values.Where(
                       o => o != null && !String.IsNullOrWhiteSpace(o.ToString())).Distinct().OrderBy(o => o).ToList());
        }

    }
}
