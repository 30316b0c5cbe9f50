/*
 * Backs a multi-select grid dialog whose rows and columns are supplied by the caller. The
 * constructor hands every row this view model, copies the rows into Items, and seeds SelectedItems
 * with the rows whose IsSelected is true. Both collection setters subscribe to the new
 * collection's CollectionChanged. The handlers re-raise that property's own change notification,
 * so a binding on the whole Items or SelectedItems property updates when rows are added or
 * removed. OK and Cancel close the dialog with DialogResult true or false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;

using Telerik.Windows.Controls;
using Common.UI.Collections;
using Common.UITelerik.Classes;

namespace Common.UITelerik.Dialogs
{
    public class ObjectSelectorGridViewModel : ViewModelBaseExtension
    {
        private ObservableCollectionEx<ObjectSelectorGridRow> _items;
        private ObservableCollectionEx<ObjectSelectorGridRow> _selectedItems;

        public DelegateCommand OkCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public ObjectSelectorGridColumnList Columns { get; }

        public string DialogHeader { get; }

        public ObservableCollectionEx<ObjectSelectorGridRow> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
                value.CollectionChanged += Items_CollectionChanged;
            }
        }

        public ObservableCollectionEx<ObjectSelectorGridRow> SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                _selectedItems = value;
                OnPropertyChanged(nameof(SelectedItems));
                _selectedItems.CollectionChanged += SelectedItems_CollectionChanged;
            }
        }

        public ObjectSelectorGridViewModel(string dialogHeader, ObjectSelectorGridColumnList columns, IEnumerable<ObjectSelectorGridRow> rows)
        {
            DialogHeader = dialogHeader;
            OkCommand = new DelegateCommand(Ok_Executed, Ok_CanExecute);
            CancelCommand = new DelegateCommand(Cancel_Executed, Cancel_CanExecute);

            Columns = columns;

            // Rows are initialized before they enter Items, so each already holds this view model
            // when the collection is built.
            foreach (var row in rows)
            {
                row.Initialize(this);
            }

            Items = new ObservableCollectionEx<ObjectSelectorGridRow>(rows);
            // Only rows whose IsSelected equals true start in SelectedItems.
            var selectedItems = Items.Where(o => o.IsSelected == true);
            SelectedItems = new ObservableCollectionEx<ObjectSelectorGridRow>(selectedItems);
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Items));
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(SelectedItems));
        }

        private void Ok_Executed(object parameter)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// OK stays enabled even when no row is selected, so callers must handle an empty
        /// SelectedItems.
        /// </summary>
        public bool Ok_CanExecute(object parameter)
        {
            return true;
        }

        private void Cancel_Executed(object parameter)
        {
            DialogResult = false;
            Close();
        }

        public bool Cancel_CanExecute(object parameter)
        {
            return true;
        }
    }
}
