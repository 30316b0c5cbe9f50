/*
 * Backs a dialog in which the user picks one item from a list of objects shown through
 * DisplayMemberPath. SelectedObject drives the OK command: each assignment raises a change
 * notification and calls InvalidateCommands, and OK can run only while a selection exists. OK and
 * Cancel set DialogResult to true or false and then call Close on the base view model.
 */
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Common.UITelerik.Classes;

namespace Common.UITelerik.Dialogs
{
    public class ObjectSelectorComboBoxViewModel : ViewModelBaseExtension
    {
        private List<object> _objects;
        private object _selectedObject;
        private string _dialogHeader;

        public DelegateCommand OkCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public string DisplayMemberPath { get; }

        public List<object> Objects
        {
            get { return _objects; }
            set
            {
                _objects = value;
                OnPropertyChanged(nameof(Objects));
            }
        }

        public object SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                _selectedObject = value;
                OnPropertyChanged(nameof(SelectedObject));
                InvalidateCommands();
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
        /// Fields are assigned directly, so construction raises no change notifications and
        /// invalidates no commands; a non-null selectedObject enables OK from the start.
        /// </summary>
        internal ObjectSelectorComboBoxViewModel(string dialogHeader, List<object> objects, string displayMemberPath, object selectedObject) : base()
        {
            DisplayMemberPath = displayMemberPath;
            _selectedObject = selectedObject;
            _dialogHeader = dialogHeader;
            _objects = objects;

            OkCommand = new DelegateCommand(Ok_Executed, Ok_CanExecute);
            CancelCommand = new DelegateCommand(Cancel_Executed, Cancel_CanExecute);

            // Both commands are added to the base class's Commands list.
            Commands.AddRange(new[] { OkCommand, CancelCommand });
        }

        private void Ok_Executed(object parameter)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// A null selection keeps OK disabled, including the initial one when none was passed in.
        /// </summary>
        public bool Ok_CanExecute(object parameter)
        {
            return SelectedObject != null;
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
