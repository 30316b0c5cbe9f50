/*
 * Holds the state a PriceEditorView binds to: column descriptions, rows from an IPriceRowProvider,
 * a possibly grouped collection view over those rows, the selection and grid appearance settings.
 * The constructor builds everything from the provider, raises Initialized and then runs Refresh,
 * which refreshes the rows in RefreshOrder and raises Refreshed. Each property setter raises
 * PropertyChanged, even when the value does not change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common.UI.MVVM;
using Common.Utils.Pricing;

namespace Common.UI.PriceEditor
{
    public class PriceEditorViewModel : ViewModelBase
    {
        public IPriceRowProvider Provider { get; private set; }
        public ObservableCollection<IPriceRow> Rows { get; private set; }
        public ListCollectionView RowsView { get; private set; }

        public event EventHandler Initialized;
        public event EventHandler Refreshed;

        /// <summary>
        /// Built in the constructor: a fixed row-header column bound to each row's Header comes
        /// first, followed by the provider's columns in their given order.
        /// </summary>
        public List<IColumnDescription> Columns { get; private set; }

        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// The view sets this to the row item of the current cell.
        /// </summary>
        private object _selectedItem;
        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Grid line colours as hex colour strings; both default to opaque black.
        /// </summary>
        private string _verticalGridLinesBrush = "#FF000000";
        private string _horizontalGridLinesBrush = "#FF000000";
        /// <summary>
        /// By default only column headers are shown.
        /// </summary>
        private DataGridHeadersVisibility _dataGridHeaderVisibility = DataGridHeadersVisibility.Column;

        public PriceEditorViewModel(IPriceRowProvider rowProvider)
        {
            Columns = new List<IColumnDescription>
            {
                new ColumnDescription
                {
                    // Empty header that cannot be hidden; the column shows each row's Header, and
                    // its Tag marks it as the row header.
                    Header = string.Empty,
                    Hidable = false,
                    PropertyPath = "Header",
                    Alignment = TextAlignment.Left,
                    Tag = "row-header"
                }
            };

            Columns.AddRange(rowProvider.GetColumns());

            Provider = rowProvider;
            // The provider's rows are copied once into a new collection, so this collection
            // changes only when edited directly.
            Rows = new ObservableCollection<IPriceRow>(Provider.GenerateRows());

            RowsView = new ListCollectionView(Rows);
            // Grouping is added only when the provider names a property; a blank name leaves the
            // view ungrouped.
            if (!string.IsNullOrWhiteSpace(Provider.GroupPropertyName))
                RowsView.GroupDescriptions.Add(new PropertyGroupDescription(Provider.GroupPropertyName));

            // Initialized fires before the first Refresh and its Refreshed event.
            OnInitialized();
            Refresh();
        }

        public DataGridHeadersVisibility DataGridHeaderVisibility
        {
            get { return _dataGridHeaderVisibility; }
            set
            {
                _dataGridHeaderVisibility = value;
                OnPropertyChanged("DataGridHeaderVisibility");
            }
        }

        /// <summary>
        /// Maps the DataGrid-specific enum to HeadersVisibility and back, storing only
        /// DataGridHeaderVisibility. A value outside the four named members throws. The setter
        /// raises change notifications for both properties.
        /// </summary>
        public HeadersVisibility HeaderVisibility
        {
            get
            {
                switch (DataGridHeaderVisibility)
                {
                    case DataGridHeadersVisibility.All: return HeadersVisibility.All;
                    case DataGridHeadersVisibility.Column: return HeadersVisibility.Column;
                    case DataGridHeadersVisibility.Row: return HeadersVisibility.Row;
                    case DataGridHeadersVisibility.None: return HeadersVisibility.None;
                    default:
                        throw new InvalidOperationException("Unknown header visibility");
                }
            }
            set
            {
                switch (value)
                {
                    case HeadersVisibility.All:
                        DataGridHeaderVisibility = DataGridHeadersVisibility.All;
                        break;
                    case HeadersVisibility.Column:
                        DataGridHeaderVisibility = DataGridHeadersVisibility.Column;
                        break;
                    case HeadersVisibility.Row:
                        DataGridHeaderVisibility = DataGridHeadersVisibility.Row;
                        break;
                    case HeadersVisibility.None:
                        DataGridHeaderVisibility = DataGridHeadersVisibility.None;
                        break;
                    default:
                        throw new InvalidOperationException("Unknown header visibility");
                }

                OnPropertyChanged("HeaderVisibility");
            }
        }

        /// <summary>
        /// The view reads this only when its DataContext is assigned, so a later change does not
        /// reach an existing grid.
        /// </summary>
        private bool _canUserHideColumns;

        public bool CanUserHideColumns
        {
            get { return _canUserHideColumns; }
            set
            {
                _canUserHideColumns = value;
                OnPropertyChanged("CanUserHideColumns");
            }
        }

        /// <summary>
        /// Rows refresh in ascending RefreshOrder; for example, orders 2, 0 and 1 run as 0, 1, 2.
        /// OrderBy is stable, so rows with equal orders keep their collection order.
        /// </summary>
        public void Refresh()
        {
            if (Rows != null)
            {
                foreach (var row in Rows.OrderBy(x => x.RefreshOrder))
                {
                    row.Refresh();
                }

                if (Refreshed != null)
                {
                    Refreshed(this, EventArgs.Empty);
                }
            }
        }

        private void OnInitialized()
        {
            if (Initialized != null)
                Initialized(this, EventArgs.Empty);
        }

        public string VerticalGridLinesBrush
        {
            get { return _verticalGridLinesBrush; }
            set
            {
                _verticalGridLinesBrush = value;
                OnPropertyChanged("VerticalGridLinesBrush");
            }

        }

        public string HorizontalGridLinesBrush
        {
            get { return _horizontalGridLinesBrush; }
            set
            {
                _horizontalGridLinesBrush = value;
                OnPropertyChanged("HorizontalGridLinesBrush");
            }

        }
    }
}
