/*
 * Holds the state for a dialog that edits one value: the object being edited, the binding path to
 * its value, and the header text. Object and DialogHeader raise change notifications when set,
 * while BindingPath is fixed at construction. OK and Cancel are always enabled and close the
 * dialog with DialogResult true or false.
 */
using Telerik.Windows.Controls;
using Common.UITelerik.Classes;

namespace Common.UITelerik.Dialogs
{
    public class ValueSelectorViewModel : ViewModelBaseExtension
    {
        private object _object;
        private string _dialogHeader;

        public DelegateCommand OkCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public string BindingPath { get; }

        public object Object
        {
            get { return _object; }
            set
            {
                _object = value;
                OnPropertyChanged(nameof(Object));
            }
        }

        public string DialogHeader
        {
            get { return _dialogHeader; }
            set
            {
                _dialogHeader = value;
                OnPropertyChanged(nameof(DialogHeader));
            }
        }

        /// <summary>
        /// Fields are set directly, so construction raises no notifications; both commands are then
        /// added to the base class's Commands list.
        /// </summary>
        internal ValueSelectorViewModel(string dialogHeader, object objects, string bindingPath) : base()
        {
            BindingPath = bindingPath;
            _dialogHeader = dialogHeader;
            _object = objects;

            OkCommand = new DelegateCommand(Ok_Executed, Ok_CanExecute);
            CancelCommand = new DelegateCommand(Cancel_Executed, Cancel_CanExecute);

            Commands.AddRange(new[] { OkCommand, CancelCommand });
        }

        private void Ok_Executed(object parameter)
        {
            DialogResult = true;
            Close();
        }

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
