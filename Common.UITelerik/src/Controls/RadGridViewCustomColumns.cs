using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Common.UITelerik.Classes;
using Telerik.Windows.Controls;

namespace Common.UITelerik.Controls
{
    /// <summary>
    /// A RadGridView that adds a column for each of CustomColumns after the columns it was given,
    /// and keeps the bindable AllSelectedItems list in step with its selection both ways.
    /// </summary>
    public class RadGridViewCustomColumns : RadGridView
    {
        public static readonly DependencyProperty CustomColumnsProperty =
            DependencyProperty.Register(nameof(CustomColumns), typeof(IEnumerable<RadGridViewCustomColumn>), typeof(RadGridViewCustomColumns),
                new PropertyMetadata(null, (d, e) => ((RadGridViewCustomColumns)d).BuildCustomColumns()));

        public static readonly DependencyProperty AllSelectedItemsProperty =
            DependencyProperty.Register(nameof(AllSelectedItems), typeof(IList), typeof(RadGridViewCustomColumns),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((RadGridViewCustomColumns)d).SelectFromAllSelectedItems()));

        private readonly List<GridViewColumn> _generatedColumns = new List<GridViewColumn>();
        private bool _syncing;

        public IEnumerable<RadGridViewCustomColumn> CustomColumns
        {
            get { return (IEnumerable<RadGridViewCustomColumn>)GetValue(CustomColumnsProperty); }
            set { SetValue(CustomColumnsProperty, value); }
        }

        /// <summary>
        /// The selected items, as a list a view model can bind to.
        /// </summary>
        public IList AllSelectedItems
        {
            get { return (IList)GetValue(AllSelectedItemsProperty); }
            set { SetValue(AllSelectedItemsProperty, value); }
        }

        public RadGridViewCustomColumns()
        {
            SelectionChanged += (sender, e) => UpdateAllSelectedItems(e.AddedItems, e.RemovedItems);
        }

        private void BuildCustomColumns()
        {
            foreach (var column in _generatedColumns)
                Columns.Remove(column);
            _generatedColumns.Clear();

            if (CustomColumns == null)
                return;
            foreach (var custom in CustomColumns)
            {
                var column = new GridViewDataColumn
                {
                    Header = custom.Header,
                    IsReadOnly = custom.IsReadOnly,
                    DataMemberBinding = new Binding(custom.ValuePath ?? ".")
                };
                _generatedColumns.Add(column);
                Columns.Add(column);
            }
        }

        private void UpdateAllSelectedItems(IEnumerable<object> added, IEnumerable<object> removed)
        {
            if (_syncing)
                return;
            if (AllSelectedItems == null)
            {
                _syncing = true;
                AllSelectedItems = new List<object>(SelectedItems);
                _syncing = false;
                return;
            }
            foreach (var item in removed)
                AllSelectedItems.Remove(item);
            foreach (var item in added.Where(x => !AllSelectedItems.Contains(x)))
                AllSelectedItems.Add(item);
        }

        private void SelectFromAllSelectedItems()
        {
            if (_syncing || AllSelectedItems == null)
                return;
            _syncing = true;
            SelectedItems.Clear();
            foreach (var item in AllSelectedItems.Cast<object>().ToList())
                SelectedItems.Add(item);
            _syncing = false;
        }
    }
}
