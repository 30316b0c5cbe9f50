using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Common.UI.Controls;
using Common.UI.Helpers;
using Common.Utils;

// ReSharper disable once CheckNamespace
namespace Common.UI
{
    /// <summary>
    /// A DataGrid whose column headers carry a filter (a text box, a checkbox list or a date range,
    /// as the column's FilterType says; FilteringDataGridTemplateSelector picks the header template).
    /// The attached properties and the filtering also serve any other DataGrid that uses the header
    /// style of FilteringDataGridDictionary.
    /// A row passes when the value at each filtered column's FilterField passes that column's filter
    /// text: Text, the value's text contains it (any case); Checkboxes, "a|b" lists the values that
    /// pass (a collection value passes when one of its items does); Date, "!date:from-to" with dates
    /// in d.M.yy, either end open.
    /// </summary>
    public class FilteringDataGrid : DataGrid
    {
        /// <summary>The kind of filter a column header shows.</summary>
        public enum FilterType
        {
            None,
            Text,
            Checkboxes,
            Date
        }

        internal const string DateFilterPrefix = "!date:";

        public static readonly DependencyProperty FilterTypeProperty = DependencyProperty.RegisterAttached(
            "FilterType", typeof(FilterType), typeof(FilteringDataGrid), new PropertyMetadata(FilterType.None));

        public static readonly DependencyProperty FilterFieldProperty = DependencyProperty.RegisterAttached(
            "FilterField", typeof(string), typeof(FilteringDataGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty PossibleFilterValuesPathProperty = DependencyProperty.RegisterAttached(
            "PossibleFilterValuesPath", typeof(string), typeof(FilteringDataGrid), new PropertyMetadata("AUTO"));

        public static readonly DependencyProperty PossibleFilterValuesProperty = DependencyProperty.RegisterAttached(
            "PossibleFilterValues", typeof(IEnumerable), typeof(FilteringDataGrid), new PropertyMetadata(null));

        /// <summary>The filter text a header's filter UI edits; on a column it is the text in force.</summary>
        public static readonly DependencyProperty FilterTextProperty = DependencyProperty.RegisterAttached(
            "FilterText", typeof(string), typeof(FilteringDataGrid), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, FilterTextChanged));

        private static System.Windows.ResourceDictionary s_dictionary;

        public FilteringDataGrid()
        {
            // The header style (and through it the filter templates) comes from the dictionary.
            if (s_dictionary == null)
                s_dictionary = new System.Windows.ResourceDictionary { Source = new Uri("/Common.UI;component/Controls/FilteringDataGridDictionary.xaml", UriKind.Relative) };
            ColumnHeaderStyle = (Style)s_dictionary["FilteringDataGridColumnHeaderStyle"];
        }

        public static FilterType GetFilterType(DependencyObject obj) => (FilterType)obj.GetValue(FilterTypeProperty);

        public static void SetFilterType(DependencyObject obj, FilterType value) => obj.SetValue(FilterTypeProperty, value);

        /// <summary>The property path the column filters on; without one, the column's SortMemberPath.</summary>
        public static string GetFilterField(DependencyObject obj)
        {
            var field = (string)obj.GetValue(FilterFieldProperty);
            if (string.IsNullOrEmpty(field) && obj is DataGridColumn column)
                field = column.SortMemberPath;
            return field;
        }

        public static void SetFilterField(DependencyObject obj, string value) => obj.SetValue(FilterFieldProperty, value);

        public static string GetPossibleFilterValuesPath(DependencyObject obj) => (string)obj.GetValue(PossibleFilterValuesPathProperty);

        public static void SetPossibleFilterValuesPath(DependencyObject obj, string value) => obj.SetValue(PossibleFilterValuesPathProperty, value);

        public static IEnumerable GetPossibleFilterValues(DependencyObject obj) => (IEnumerable)obj.GetValue(PossibleFilterValuesProperty);

        public static void SetPossibleFilterValues(DependencyObject obj, IEnumerable value) => obj.SetValue(PossibleFilterValuesProperty, value);

        public static string GetFilterText(DependencyObject obj) => (string)obj.GetValue(FilterTextProperty);

        public static void SetFilterText(DependencyObject obj, string value) => obj.SetValue(FilterTextProperty, value);

        private static void FilterTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A header hands its text on to its column, and the column's grid is filtered again.
            if (d is DataGridColumnHeader header && header.Column != null)
            {
                SetFilterText(header.Column, (string)e.NewValue);
                var dataGrid = UIHelper.TryFindParent<DataGrid>(header);
                if (dataGrid != null)
                    ApplyFilter(dataGrid);
            }
        }

        /// <summary>Filters the grid's rows by the filter texts of its columns (and, on a FilteringDataGrid, its enabled boolean filters).</summary>
        public static void ApplyFilter(DataGrid dataGrid)
        {
            if (dataGrid is FilteringDataGrid filteringDataGrid)
                filteringDataGrid.ApplyFilters(true);
            else
                SetRowFilter(dataGrid, ColumnFilters(dataGrid), null, true);
        }

        /// <summary>
        /// Filters the rows by the columns' filter texts and the enabled boolean filters. With
        /// refresh, a view whose filter stays the same is refreshed too (the rows' values may have
        /// changed).
        /// </summary>
        public void ApplyFilters(bool refresh)
        {
            var booleanFilters = BooleanFilters?.Where(f => f.IsEnabled && !string.IsNullOrEmpty(f.PropertyName)).ToList();
            SetRowFilter(this, ColumnFilters(this), booleanFilters, refresh);
        }

        private static List<(FilterType Type, string Field, string Text)> ColumnFilters(DataGrid dataGrid)
        {
            return dataGrid.Columns
                .Where(c => GetFilterType(c) != FilterType.None && !string.IsNullOrEmpty(GetFilterText(c)))
                .Select(c => (GetFilterType(c), GetFilterField(c), GetFilterText(c)))
                .ToList();
        }

        private static void SetRowFilter(DataGrid dataGrid, List<(FilterType Type, string Field, string Text)> filters, List<BooleanFilter> booleanFilters, bool refresh)
        {
            if (!dataGrid.Items.CanFilter)
                return;
            bool none = filters.Count == 0 && (booleanFilters == null || booleanFilters.Count == 0);
            if (none && dataGrid.Items.Filter == null)
            {
                if (refresh)
                    dataGrid.Items.Refresh();
                return;
            }
            dataGrid.Items.Filter = none ? null : (Predicate<object>)(item =>
                filters.All(f => Passes(item, f.Type, f.Field, f.Text))
                && (booleanFilters == null || booleanFilters.All(b => b.PassesFilter(item))));
        }

        public static readonly DependencyProperty BooleanFiltersProperty = DependencyProperty.Register(
            "BooleanFilters", typeof(BooleanFilterCollection), typeof(FilteringDataGrid), new PropertyMetadata(null, BooleanFiltersChanged));

        /// <summary>Yes/no filters on the rows' boolean properties, applied beside the column filters.</summary>
        public BooleanFilterCollection BooleanFilters
        {
            get { return (BooleanFilterCollection)GetValue(BooleanFiltersProperty); }
            set { SetValue(BooleanFiltersProperty, value); }
        }

        private static void BooleanFiltersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (FilteringDataGrid)d;
            if (e.NewValue is BooleanFilterCollection filters)
            {
                foreach (var filter in filters)
                    filter.OwnerGrid = grid;
            }
            grid.ApplyFilters(true);
        }

        /// <summary>Whether the value at the field of the item passes the filter text.</summary>
        public static bool Passes(object item, FilterType filterType, string field, string filterText)
        {
            if (string.IsNullOrEmpty(filterText) || filterType == FilterType.None)
                return true;
            var value = string.IsNullOrEmpty(field) ? item : OldReflectionHelper.GetSubPropertyValue(item, field);
            switch (filterType)
            {
                case FilterType.Text:
                    return value != null && Convert.ToString(value, CultureInfo.CurrentCulture).IndexOf(filterText, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case FilterType.Checkboxes:
                    var accepted = new HashSet<string>(filterText.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                    var values = value is IEnumerable enumerable && !(value is string) ? enumerable.Cast<object>() : new[] { value };
                    return values.Any(v => v != null && accepted.Contains(v.ToString()));
                case FilterType.Date:
                    return PassesDateFilter(value, filterText);
                default:
                    return true;
            }
        }

        private static bool PassesDateFilter(object value, string filterText)
        {
            var range = filterText.StartsWith(DateFilterPrefix, StringComparison.Ordinal) ? filterText.Substring(DateFilterPrefix.Length) : filterText;
            var ends = range.Split('-');
            DateTime? from = ends.Length > 0 ? ParseFilterDate(ends[0]) : null;
            DateTime? to = ends.Length > 1 ? ParseFilterDate(ends[1]) : null;
            if (!(value is DateTime date))
                return false;
            return (!from.HasValue || date.Date >= from.Value) && (!to.HasValue || date.Date <= to.Value);
        }

        private static DateTime? ParseFilterDate(string text)
        {
            return DateTime.TryParseExact(text.Trim(), FilteringDataGridDictionary.DateFilterDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                ? date.Date
                : (DateTime?)null;
        }
    }
}
