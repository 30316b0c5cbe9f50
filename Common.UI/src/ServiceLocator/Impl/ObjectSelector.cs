using Common.UI.Converters;
using Common.UI.Helpers;
using Common.UI.ViewModels;
using static Common.UI.FilteringDataGrid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;

namespace Common.UI.ServiceLocator.Impl
{
    /// <summary>
    /// Turns property names into grid columns and shows an ObjectSelectorViewModel in a dialog for
    /// picking items.
    /// </summary>
    public class ObjectSelector : IObjectSelector
    {
        /// <summary>
        /// Shows the specified object with one column
        /// </summary>
        /// <typeparam name="TItem">Type of the item in the collection; must be assignable to TReturn, which is usually inferred</typeparam>
        /// <param name="collection">Collection to display</param>
        /// <param name="columns">DataGridColumn definitions to present</param>
        /// <param name="columnNames">Optional column names to use</param>
        /// <param name="readOnly">Whether the datagrid is read-only</param>
        /// <param name="allowMultipleSelection">Whether multiple items can be selected</param>
        /// <param name="header">Optional header for the user</param>
        /// <param name="message">Optional message for the user</param>
        /// <returns>All selected items in a list; null if cancelled</returns>
        public List<TItem> Show<TItem>(IEnumerable<TItem> collection, string[] columns, string[] columnNames = null, bool readOnly = false, bool allowMultipleSelection = false, string header = null, string message = null, FilterType[] checkboxFilters = null, bool canUserResize = false)
        {
            // Uses TItem for both type arguments, so the returned list has the collection's own
            // item type.
            return Show<TItem, TItem>(collection, columns, columnNames, readOnly, allowMultipleSelection, header, message, checkboxFilters, canUserResize);
        }

        /// <summary>
        /// Shows the specified object with one column
        /// </summary>
        /// <typeparam name="TReturn">Type of returned items; must be assignable from TItem, which is usually specified explicitly</typeparam>
        /// <typeparam name="TItem">Type of the item in the collection; see TReturn for notes</typeparam>
        /// <param name="collection">Collection to display</param>
        /// <param name="columns">DataGridColumn definitions to present</param>
        /// <param name="columnNames">Optional column names to use</param>
        /// <param name="readOnly">Whether the datagrid is read-only</param>
        /// <param name="allowMultipleSelection">Whether multiple items can be selected</param>
        /// <param name="header">Optional header for the user</param>
        /// <param name="message">Optional message for the user</param>
        /// <returns>All selected items in a list; null if cancelled</returns>
        public List<TReturn> Show<TReturn, TItem>(IEnumerable<TItem> collection, string[] columns, string[] columnNames = null, bool readOnly = false, bool allowMultipleSelection = false, string header = null, string message = null, FilterType[] checkboxFilters = null, bool canUserResize = false) where TItem : TReturn
        {
            // typeof(TItem) is inspected, not each element's runtime type, so properties that
            // exist only on subclasses never get the enumerable converter.
            var items = Show(typeof(TItem), collection, columns, columnNames, readOnly, allowMultipleSelection, header, message, checkboxFilters, canUserResize);
            // Null means cancelled and is passed through. The TItem : TReturn constraint
            // guarantees the Cast succeeds.
            return items == null ? null : items.Cast<TReturn>().ToList();
        }

        /// <summary>
        /// Shows the specified object with one column
        /// </summary>
        /// <param name="type">Type of the collection item</param>
        /// <param name="collection">Collection to display</param>
        /// <param name="columns">DataGridColumn definitions to present</param>
        /// <param name="columnNames">Optional column names to use</param>
        /// <param name="readOnly">Whether the datagrid is read-only</param>
        /// <param name="allowMultipleSelection">Whether multiple items can be selected</param>
        /// <param name="header">Optional header for the user</param>
        /// <param name="message">Optional message for the user</param>
        /// <returns>All selected items in a list; null if cancelled</returns>
        public List<object> Show(Type type, System.Collections.IEnumerable collection, string[] columns, string[] columnNames = null, bool readOnly = false, bool allowMultipleSelection = false, string header = null, string message = null, FilterType[] checkboxFilters = null, bool canUserResize = false)
        {
            // columns must not be null. columnNames and checkboxFilters may be shorter than
            // columns; a missing entry means the header is the property path and the column has no
            // filter.
            List<DataGridColumnViewModel> columnViewModels = new List<DataGridColumnViewModel>();
            for (int index = 0; index < columns.Length; ++index)
            {
                // Example: columns {"Name", "Code"} with columnNames {"Title"} gives the headers
                // "Title" and "Code".
                string header2 = columnNames != null && columnNames.Length > index ? columnNames[index] : columns[index];
                Binding binding = new Binding(columns[index]);
                // Values are read once when the row is bound, so later property changes are not
                // shown.
                binding.Mode = BindingMode.OneTime;

                try
                {
                    // With a null type, no converter is attached but the bindings still resolve at
                    // runtime.
                    if (type != null)
                    {
                        // GetProperty throws AmbiguousMatchException when several properties share
                        // the name, and the catch below absorbs it. A dotted path returns null, so
                        // that column gets no converter.
                        PropertyInfo pi = type.GetProperty(columns[index]);
                        // String is excluded because it is an IEnumerable of char but should
                        // display as text.
                        if (pi != null && typeof(IEnumerable).IsAssignableFrom(pi.PropertyType) && pi.PropertyType != typeof(string))
                        {
                            binding.Converter = new EnumerableToStringConverter();
                        }
                    }
                }
                catch
                {
                    //just swallow the exeption
                }

                FilterType? filterType = null;
                if (checkboxFilters != null && checkboxFilters.Length > index)
                {
                    filterType = checkboxFilters[index];
                }

                columnViewModels.Add(new DataGridColumnViewModel()
                {
                    Binding = binding,
                    Header = header2,
                    FilterField = columns[index],
                    FilterType = filterType,
                    Width = new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star)
                });
            }

            return Show(type, collection, columnViewModels, readOnly, allowMultipleSelection, header, message, canUserResize);
        }

        /// <summary>
        /// Shows the specified object with the specified columns
        /// </summary>
        /// <param name="type">Type of the collection item</param>
        /// <param name="collection">Collection to display</param>
        /// <param name="columns">Columns to use in the datagrid</param>
        /// <param name="readOnly">Whether the datagrid is read-only</param>
        /// <param name="allowMultipleSelection">Whether multiple items can be selected</param>
        /// <param name="header">Optional header for the user</param>
        /// <param name="message">Optional message for the user</param>
        /// <returns>All selected items in a list; null if cancelled</returns>
        public List<object> Show(Type type, System.Collections.IEnumerable collection, IEnumerable<DataGridColumnViewModel> columns, bool readOnly = false, bool allowMultipleSelection = false, string header = null, string message = null, bool canUserResize = false)
        {
            ObjectSelectorViewModel viewModel = new ObjectSelectorViewModel(type, collection, columns, readOnly, allowMultipleSelection, header, message, canUserResize);
            // The dialog size is fixed at 500 by 400. SelectedItems is read after the dialog
            // closes.
            ZALRIRO.Common.Utils.Services.Get<IDialog>().ShowDialog(viewModel, 500, 400);
            return viewModel.SelectedItems;
        }
    }
}
