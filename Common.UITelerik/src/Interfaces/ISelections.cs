using System.Collections.Generic;

namespace Common.UITelerik.Interfaces
{
    /// <summary>
    /// The selection of a list view model, untyped, for code that does not know the row type.
    /// </summary>
    public interface ISelections
    {
        object SelectedItem { get; }

        IEnumerable<object> SelectedItems { get; }
    }
}
