using System.Linq;
using System.Windows.Controls;
using static System.Windows.Application;
using BriveMex.MainUI.Interfaces;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace BriveMex.MainUI.Attached
{
  /// <summary>
  /// Menu for a grid (or a tree or list) whose DataContext implements IUserActions; the items always
  /// come from the view model's UserActionTab. T is the view model type of the control's rows.
  /// </summary>
  public class ContextMenuBehavior<T> : ContextMenuBehaviorCommon
  {
    protected override void RadContextMenu_Opening(object sender, RadRoutedEventArgs e)
    {
      var vm = (IUserActions)AssociatedObject.DataContext;
      var grid = AssociatedObject as RadGridView;
      GridViewCell? clickedCell = null;
      if (grid != null)
        clickedCell = _menu.GetClickedElement<GridViewCell>();
      if (clickedCell != null)
      {
        var cellItem = clickedCell.ParentRow.DataContext;
        var column = clickedCell.Column.DisplayIndex;
        var row = grid.Items.IndexOf(cellItem);
        // Right-clicking a cell already in the selection keeps the whole selection for the
        // actions; otherwise only the clicked cell becomes selected.
        if (!grid.SelectedCells.Any(x => x.Column.DisplayIndex == column && x.Item == cellItem))
          Current.Dispatcher.Invoke(() =>
          {
            // The single-cell region is selected under Multiple mode, and Extended is restored
            // afterwards.
            grid.SelectionMode = System.Windows.Controls.SelectionMode.Multiple;
            grid.UnselectAll();
            grid.SelectCellRegion(new CellRegion(column, row, 1, 1));
            grid.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
          });
        SetItems(vm, e);
      }
      else //Clicked on empty row
      {
        // A click outside any cell clears a grid's selection, so the actions see nothing selected.
        if (grid != null)
          Current.Dispatcher.Invoke(() => grid.UnselectAll());
        SetItems(vm, e);
      }
    }

    /// <summary>
    /// Marking the event handled when there are no items stops an empty menu from opening.
    /// </summary>
    private void SetItems(IUserActions vm, RadRoutedEventArgs e)
    {
      var menuItems = vm.UserActionTab.GetRadMenuItems(null);
      if (menuItems.Count == 0) //Added because of Group... Mover Lineas. There is one case where the menu items don't exist.
        e.Handled = true;
      _menu.ItemsSource = menuItems;
    }
  }
}
