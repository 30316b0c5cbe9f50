/*
 * Declares four overloads of one selection call, differing in how the item type is given: as a
 * type argument, as two type arguments, or as a Type with an untyped collection. Three take
 * columns as property-name arrays with optional display names and checkbox filters; one takes full
 * column descriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.UI.ViewModels;

namespace Common.UI.ServiceLocator
{
    /// <summary>
    /// Lets the user pick items of a collection from a grid dialog; the picked items, or null when
    /// the dialog was cancelled.
    /// </summary>
    public interface IObjectSelector
    {
        List<TItem> Show<TItem>(IEnumerable<TItem> collection, string[] columns, string[] columnNames = null, bool readOnly = false, bool allowMultipleSelection = false, string header = null, string message = null, FilteringDataGrid.FilterType[] checkboxFilters = null, bool canUserResize = false);

        /// <summary>
        /// The constraint TItem : TReturn lets items of a derived type come back as a list typed by
        /// their base type.
        /// </summary>
        List<TReturn> Show<TReturn, TItem>(IEnumerable<TItem> collection, string[] columns, string[] columnNames = null, bool readOnly = false, bool allowMultipleSelection = false, string header = null, string message = null, FilteringDataGrid.FilterType[] checkboxFilters = null, bool canUserResize = false) where TItem : TReturn;

        List<object> Show(Type type, IEnumerable collection, string[] columns, string[] columnNames = null, bool readOnly = false, bool allowMultipleSelection = false, string header = null, string message = null, FilteringDataGrid.FilterType[] checkboxFilters = null, bool canUserResize = false);

        /// <summary>
        /// Takes ready column descriptions, so it has no columnNames or checkboxFilters parameters;
        /// each description carries its own header, width and filter type.
        /// </summary>
        List<object> Show(Type type, IEnumerable collection, IEnumerable<DataGridColumnViewModel> columns, bool readOnly = false, bool allowMultipleSelection = false, string header = null, string message = null, bool canUserResize = false);
    }
}
