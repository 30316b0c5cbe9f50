// Stand-in for Telerik UI for WPF's grid selection event data, which no registry here serves.
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>The items a selection change added and removed.</summary>
    public class SelectionChangeEventArgs : RadRoutedEventArgs
    {
        public SelectionChangeEventArgs(IList<object> addedItems, IList<object> removedItems)
        {
            AddedItems = addedItems ?? new List<object>();
            RemovedItems = removedItems ?? new List<object>();
        }

        public IList<object> AddedItems { get; }

        public IList<object> RemovedItems { get; }
    }

    /// <summary>A selection change about to happen; Cancel keeps the selection as it is.</summary>
    public class SelectionChangingEventArgs : RadRoutedEventArgs
    {
        public SelectionChangingEventArgs(IList<object> addedItems, IList<object> removedItems)
        {
            AddedItems = addedItems ?? new List<object>();
            RemovedItems = removedItems ?? new List<object>();
        }

        public IList<object> AddedItems { get; }

        public IList<object> RemovedItems { get; }

        public bool Cancel { get; set; }
    }

    /// <summary>The cells a cell-selection change added and removed.</summary>
    public class GridViewSelectedCellsChangedEventArgs : EventArgs
    {
        public GridViewSelectedCellsChangedEventArgs(IList<GridViewCellInfo> addedCells, IList<GridViewCellInfo> removedCells)
        {
            AddedCells = addedCells ?? new List<GridViewCellInfo>();
            RemovedCells = removedCells ?? new List<GridViewCellInfo>();
        }

        public IList<GridViewCellInfo> AddedCells { get; }

        public IList<GridViewCellInfo> RemovedCells { get; }
    }
}
