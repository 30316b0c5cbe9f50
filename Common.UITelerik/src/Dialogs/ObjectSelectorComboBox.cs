using System.Collections.Generic;
using System.Linq;

namespace Common.UITelerik.Dialogs
{
    /// <summary>
    /// Picks one T from a combo box in a dialog: show ViewModel, then read SelectedObject.
    /// </summary>
    public class ObjectSelectorComboBox<T>
    {
        public ObjectSelectorComboBoxViewModel ViewModel { get; }

        public T SelectedObject
        {
            get { return (T)ViewModel.SelectedObject; }
        }

        public ObjectSelectorComboBox(string dialogHeader, IEnumerable<T> objects, string displayMemberPath, T selectedObject = default(T))
        {
            ViewModel = new ObjectSelectorComboBoxViewModel(dialogHeader, objects.Cast<object>().ToList(), displayMemberPath, selectedObject);
        }
    }
}
