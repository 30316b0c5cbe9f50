using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Common.UITelerik.Dialogs
{
    /// <summary>
    /// One row of an ObjectSelectorGrid: the object, whether it is selected (null for "partly"),
    /// and the values of the grid's columns, which the user may edit. Once the row belongs to a
    /// grid view model, selecting or unselecting it updates the model's SelectedItems.
    /// </summary>
    public class ObjectSelectorGridRow : INotifyPropertyChanged
    {
        private bool? _isSelected;
        private ObjectSelectorGridViewModel _viewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        public object RowObject { get; }

        public ObservableCollection<object> CustomColumnValues { get; } = new ObservableCollection<object>();

        public bool? IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));

                var selectedItems = _viewModel?.SelectedItems;
                if (selectedItems != null)
                {
                    if (value == true && !selectedItems.Contains(this))
                        selectedItems.Add(this);
                    else if (value != true)
                        selectedItems.Remove(this);
                }
            }
        }

        public ObjectSelectorGridRow(object rowObject, bool? isSelected)
        {
            RowObject = rowObject;
            _isSelected = isSelected;
        }

        /// <summary>
        /// Joins the row to the grid's view model and fills its column values from the model's
        /// columns.
        /// </summary>
        public void Initialize(ObjectSelectorGridViewModel viewModel)
        {
            _viewModel = viewModel;
            CustomColumnValues.Clear();
            foreach (var value in viewModel.Columns.GetValues(RowObject))
                CustomColumnValues.Add(value);
        }
    }
}
