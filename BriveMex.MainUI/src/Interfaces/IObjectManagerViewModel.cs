/*
 * View model contract for a collection of rows of RowType that offers a delete command and
 * selections, and takes change notifications for both the item collection and the selected item
 * collection.
 */
using System;
using System.Collections.Specialized;
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Interfaces
{
  public interface IObjectManagerViewModel : IViewModelBaseExtension, ICloneable<IViewModelBaseExtension>, ISelections
  {
    DelegateCommand DeleteItemsCommand { get; }

    Type RowType { get; }

    void OnItemsCollectionChanged(NotifyCollectionChangedEventArgs e);
    void OnSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs e);
  }
}
