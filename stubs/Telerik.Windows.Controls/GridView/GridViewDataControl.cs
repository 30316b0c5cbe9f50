// Stand-in for Telerik UI for WPF's GridViewDataControl (the grid's rows, columns and selection), which no registry here serves.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// A grid of rows (one per item) and columns. It keeps the selected items (SelectionChanging may
    /// cancel a change the user makes; SelectionChanged follows every change) and, in cell selection, the selected cells.
    /// </summary>
    public class GridViewDataControl : ItemsControl
    {
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register(nameof(SelectionMode), typeof(SelectionMode), typeof(GridViewDataControl), new PropertyMetadata(SelectionMode.Single));

        public static readonly DependencyProperty SelectionUnitProperty =
            DependencyProperty.Register(nameof(SelectionUnit), typeof(GridViewSelectionUnit), typeof(GridViewDataControl), new PropertyMetadata(GridViewSelectionUnit.FullRow));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(GridViewDataControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly DependencyProperty AutoGenerateColumnsProperty =
            DependencyProperty.Register(nameof(AutoGenerateColumns), typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        /// <summary>
        /// Stored only: this stub has no cell editing, so the flag changes nothing, unlike Telerik,
        /// where it stops the user editing cells.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false));

        public static readonly DependencyProperty HierarchyChildTemplateProperty =
            DependencyProperty.Register(nameof(HierarchyChildTemplate), typeof(DataTemplate), typeof(GridViewDataControl), new PropertyMetadata(null));

        private readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();
        private readonly ObservableCollection<GridViewCellInfo> _selectedCells = new ObservableCollection<GridViewCellInfo>();
        private bool _syncingSelectedItem;

        public event EventHandler<SelectionChangingEventArgs> SelectionChanging;
        public event EventHandler<SelectionChangeEventArgs> SelectionChanged;
        public event EventHandler<GridViewSelectedCellsChangedEventArgs> SelectedCellsChanged;
        public event EventHandler<EventArgs> DataLoaded;

        public GridViewDataControl()
        {
            Columns = new GridViewColumnCollection(this);
            Columns.CollectionChanged += (s, e) => RebuildRows();
            _selectedItems.CollectionChanged += SelectedItems_CollectionChanged;
            _selectedCells.CollectionChanged += SelectedCells_CollectionChanged;
        }

        public GridViewColumnCollection Columns { get; }

        public ObservableCollection<object> SelectedItems => _selectedItems;

        public ObservableCollection<GridViewCellInfo> SelectedCells => _selectedCells;

        public GridViewCell CurrentCell { get; set; }

        public object CurrentItem => CurrentCell?.DataContext;

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public GridViewSelectionUnit SelectionUnit
        {
            get => (GridViewSelectionUnit)GetValue(SelectionUnitProperty);
            set => SetValue(SelectionUnitProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool AutoGenerateColumns
        {
            get => (bool)GetValue(AutoGenerateColumnsProperty);
            set => SetValue(AutoGenerateColumnsProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public DataTemplate HierarchyChildTemplate
        {
            get => (DataTemplate)GetValue(HierarchyChildTemplateProperty);
            set => SetValue(HierarchyChildTemplateProperty, value);
        }

        /// <summary>The row this grid is shown in, where it is another grid's hierarchy child.</summary>
        public GridViewRow ParentRow => this.ParentOfType<GridViewRow>();

        public void SelectAll()
        {
            foreach (var item in Items.Cast<object>().Where(i => !_selectedItems.Contains(i)).ToList())
                _selectedItems.Add(item);
        }

        public void UnselectAll()
        {
            _selectedItems.Clear();
            _selectedCells.Clear();
        }

        public void SelectCellRegion(CellRegion region)
        {
            SelectCellRegion(new[] { region });
        }

        /// <summary>Selects the cells of each region (column, row, width, height by display index).</summary>
        public void SelectCellRegion(IEnumerable<CellRegion> regions)
        {
            foreach (var region in regions)
            {
                for (int row = region.Top; row < region.Top + region.Height && row < Items.Count; row++)
                {
                    if (row < 0)
                        continue;
                    for (int column = region.Left; column < region.Left + region.Width && column < Columns.Count; column++)
                    {
                        if (column < 0)
                            continue;
                        var cell = new GridViewCellInfo(Items[row], Columns[column]);
                        if (!_selectedCells.Contains(cell))
                            _selectedCells.Add(cell);
                    }
                }
            }
        }

        /// <summary>Expands every row so that its hierarchy child shows.</summary>
        public void ExpandAllHierarchyItems()
        {
            foreach (var item in Items)
            {
                // Only rows whose containers already exist are expanded, so items not yet
                // generated stay collapsed, unlike Telerik's method, which expands every item.
                if (ItemContainerGenerator.ContainerFromItem(item) is GridViewRow row)
                    row.IsExpanded = true;
            }
        }

        /// <summary>Applies a click on a row, as the selection mode and the modifier keys say.</summary>
        internal void SelectRowByUser(GridViewRow row, ModifierKeys modifiers)
        {
            var item = row.Item;
            var added = new List<object>();
            var removed = new List<object>();
            if (SelectionMode == SelectionMode.Multiple || (SelectionMode == SelectionMode.Extended && modifiers.HasFlag(ModifierKeys.Control)))
            {
                if (_selectedItems.Contains(item))
                    removed.Add(item);
                else
                    added.Add(item);
            }
            else if (SelectionMode == SelectionMode.Extended && modifiers.HasFlag(ModifierKeys.Shift) && SelectedItem != null)
            {
                int from = Items.IndexOf(SelectedItem), to = Items.IndexOf(item);
                var range = new List<object>();
                for (int i = Math.Min(from, to); i <= Math.Max(from, to); i++)
                    range.Add(Items[i]);
                removed.AddRange(_selectedItems.Where(i => !range.Contains(i)));
                added.AddRange(range.Where(i => !_selectedItems.Contains(i)));
            }
            else
            {
                removed.AddRange(_selectedItems.Where(i => !Equals(i, item)));
                if (!_selectedItems.Contains(item))
                    added.Add(item);
            }
            if (added.Count == 0 && removed.Count == 0)
                return;
            var changing = new SelectionChangingEventArgs(added, removed) { Source = this };
            SelectionChanging?.Invoke(this, changing);
            if (changing.Cancel || changing.Handled)
                return;
            foreach (var r in removed)
                _selectedItems.Remove(r);
            foreach (var a in added)
                _selectedItems.Add(a);
        }

        /// <summary>Applies a click on a cell in cell selection: it alone is selected, or with Ctrl (or in Multiple mode) it is toggled.</summary>
        internal void SelectCellByUser(GridViewCell cell, ModifierKeys modifiers)
        {
            var info = new GridViewCellInfo(cell.DataContext, cell.Column);
            if (SelectionMode == SelectionMode.Multiple || (SelectionMode == SelectionMode.Extended && modifiers.HasFlag(ModifierKeys.Control)))
            {
                if (!_selectedCells.Remove(info))
                    _selectedCells.Add(info);
                return;
            }
            foreach (var other in _selectedCells.Where(c => !c.Equals(info)).ToList())
                _selectedCells.Remove(other);
            if (!_selectedCells.Contains(info))
                _selectedCells.Add(info);
        }

        protected override DependencyObject GetContainerForItemOverride() => new GridViewRow();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is GridViewRowItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is GridViewRowItem row)
            {
                row.Item = item;
                row.DataContext = item;
                row.GridViewDataControl = this;
                row.IsSelected = _selectedItems.Contains(item);
                (row as GridViewRow)?.Build();
            }
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            UnselectAll();
            if (AutoGenerateColumns && newValue != null)
                GenerateColumns(newValue);
            DataLoaded?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                    _selectedItems.Remove(item);
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var item in _selectedItems.Where(i => !Items.Contains(i)).ToList())
                    _selectedItems.Remove(item);
            }
            DataLoaded?.Invoke(this, EventArgs.Empty);
        }

        private void GenerateColumns(System.Collections.IEnumerable source)
        {
            var first = source.Cast<object>().FirstOrDefault();
            // Columns are generated only from the first item and only while Columns is empty. An
            // empty source therefore gets no columns, and declared columns stop generation,
            // whereas Telerik adds the generated columns beside the declared ones.
            if (first == null || Columns.Count > 0)
                return;
            foreach (System.ComponentModel.PropertyDescriptor property in System.ComponentModel.TypeDescriptor.GetProperties(first))
            {
                Columns.Add(new GridViewDataColumn
                {
                    Header = property.DisplayName,
                    UniqueName = property.Name,
                    DataMemberBinding = new System.Windows.Data.Binding(property.Name),
                    IsReadOnly = property.IsReadOnly
                });
            }
        }

        private void RebuildRows()
        {
            foreach (var item in Items)
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is GridViewRow row)
                    row.Build();
            }
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var added = e.NewItems?.Cast<object>().ToList() ?? new List<object>();
            var removed = e.OldItems?.Cast<object>().ToList() ?? new List<object>();
            foreach (var item in added.Concat(removed))
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is GridViewRowItem row)
                    row.IsSelected = _selectedItems.Contains(item);
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var item in Items)
                {
                    if (ItemContainerGenerator.ContainerFromItem(item) is GridViewRowItem row && row.IsSelected)
                    {
                        row.IsSelected = false;
                        removed.Add(item);
                    }
                }
            }
            _syncingSelectedItem = true;
            try
            {
                SelectedItem = _selectedItems.Count > 0 ? _selectedItems[0] : null;
            }
            finally
            {
                _syncingSelectedItem = false;
            }
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(added, removed) { Source = this });
        }

        private void SelectedCells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var added = e.NewItems?.Cast<GridViewCellInfo>().ToList() ?? new List<GridViewCellInfo>();
            var removed = e.OldItems?.Cast<GridViewCellInfo>().ToList() ?? new List<GridViewCellInfo>();
            SelectedCellsChanged?.Invoke(this, new GridViewSelectedCellsChangedEventArgs(added, removed));
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridViewDataControl)d;
            if (grid._syncingSelectedItem)
                return;
            grid._selectedItems.Clear();
            if (e.NewValue != null)
                grid._selectedItems.Add(e.NewValue);
        }
    }

    /// <summary>What a click selects: rows, cells, or both.</summary>
    public enum GridViewSelectionUnit
    {
        FullRow,
        Cell,
        Mixed
    }

    /// <summary>A block of cells: left column, top row, width and height.</summary>
    public struct CellRegion
    {
        public CellRegion(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public int Left { get; }
        public int Top { get; }
        public int Width { get; }
        public int Height { get; }
    }
}
