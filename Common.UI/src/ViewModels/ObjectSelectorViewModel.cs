using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.UI.Collections;
using Common.UI.MVVM;

namespace Common.UI.ViewModels
{
    /// <summary>
    /// The object selector dialog: a grid of the items with the given columns. OK gives the chosen
    /// items in SelectedItems (in the grid's order); Cancel, or closing the window, leaves it null.
    /// </summary>
    public class ObjectSelectorViewModel : ViewModelBase
    {
        private RelayCommand _okCommand;
        private RelayCommand _cancelCommand;

        public ObjectSelectorViewModel(Type type, IEnumerable collection, IEnumerable<DataGridColumnViewModel> columns, bool readOnly, bool allowMultipleSelection, string header, string message, bool canUserResize)
        {
            ItemType = type;
            Items = collection;
            Columns = columns?.ToList() ?? new List<DataGridColumnViewModel>();
            ReadOnly = readOnly;
            AllowMultipleSelection = allowMultipleSelection;
            Header = header ?? string.Empty;
            Message = message;
            CanUserResize = canUserResize;
            ChosenItems = new ObservableCollectionEx<object>();
        }

        public Type ItemType { get; }

        public IEnumerable Items { get; }

        public List<DataGridColumnViewModel> Columns { get; }

        public bool ReadOnly { get; }

        public bool AllowMultipleSelection { get; }

        public string Header { get; }

        public string Message { get; }

        public bool HasMessage => !string.IsNullOrEmpty(Message);

        public bool CanUserResize { get; }

        /// <summary>The grid's selection, kept by the view's grid (its AllSelectedItems).</summary>
        public ObservableCollectionEx<object> ChosenItems { get; }

        /// <summary>The items chosen when OK was pressed; null until then.</summary>
        public List<object> SelectedItems { get; private set; }

        public override string Display => Header;

        public ICommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(Ok_Executed, o => ChosenItems.Count > 0, RelayCommand.CommandButtonStyle.Ok));

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel_Executed, null, RelayCommand.CommandButtonStyle.Cancel));

        /// <summary>Accepts the chosen items, e.g. on a double click of a row.</summary>
        public void Accept()
        {
            if (OkCommand.CanExecute(null))
                OkCommand.Execute(null);
        }

        private void Ok_Executed(object parameter)
        {
            var order = Items?.Cast<object>().ToList() ?? new List<object>();
            SelectedItems = ChosenItems.OrderBy(o => order.IndexOf(o)).ToList();
            Close();
        }

        private void Cancel_Executed(object parameter)
        {
            SelectedItems = null;
            Close();
        }
    }
}
