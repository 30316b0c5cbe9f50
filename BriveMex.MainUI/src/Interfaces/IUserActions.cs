/*
 * Exposes the UserActionTab that ContextMenuBehavior reads to build its menu items. The generic
 * form adds settable selected rows, two setters for the selection that differ only in argument
 * type, and a public way to raise property change.
 */
using BriveMex.MainUI.Helpers;

namespace BriveMex.MainUI.Interfaces
{
  public interface IUserActions
  {
    UserActionTab UserActionTab { get; }
  }

  public interface IUserActions<TRowViewModel> : IUserActions
    where TRowViewModel : class
  {
    Common.UI.Collections.ObservableCollectionEx<TRowViewModel> SelectedItems { get; set; }

    void SetSelectedItemsSilent(System.Collections.Generic.IEnumerable<TRowViewModel> selectedItems);
    void SetSelectedItemsSilent(Common.UI.Collections.ObservableCollectionEx<TRowViewModel> selectedItems);

    void OnPropertyChangedPublic(string? propertyName = null);
  }
}
