/*
 * Context menu for a RadGridView whose items a caller-supplied function builds from the cell that
 * was clicked. The resulting actions are wrapped in one group inside one tab, both titled with the
 * Designs translation, and turned into menu items.
 */
using System;
using System.Windows.Controls;
using static System.Windows.Application;
using BriveMex.CommonLib.Helpers;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace BriveMex.MainUI.Attached
{
  public class DynamicContextMenuBehavior : ContextMenuBehaviorCommon
  {
    /// <summary>
    /// Receives the clicked plain cell, or the merged cell when no plain cell was found; returning
    /// null adds no items.
    /// </summary>
    private Func<GridViewCellBase, UserAction[]> GenerateMenuContents { get; }

    public DynamicContextMenuBehavior(
      Func<GridViewCellBase, UserAction[]> generateMenuContents
      )
    {
      GenerateMenuContents = generateMenuContents;
    }
    protected override void RadContextMenu_Opening(object sender, RadRoutedEventArgs e)
    {
      var vm = (IUserActions)AssociatedObject.DataContext;
      var grid = (RadGridView)(object)AssociatedObject;
      // An exact type test, so a control of a type derived from RadGridView gets no items.
      if (AssociatedObject.GetType() == typeof(RadGridView))
      {
        var clickedCell = _menu.GetClickedElement<GridViewCell>();

        Current.Dispatcher.Invoke(() =>
        {
          UserAction[] userActions;
          if (clickedCell != null)
            userActions = GenerateMenuContents(clickedCell);
          else
          {
            // Falls back to a merged cell when the click was not on a plain cell.
            var mergedCell = _menu.GetClickedElement<GridViewMergedCell>();
            userActions = GenerateMenuContents(mergedCell);
          }

          // When null, ItemsSource stays as the Closed handler left it.
          if (userActions != null)
          {
            var groups = new[] { new UserActionGroup(
              GetTranslation.Designs,
              userActions
              )
            };
            var uat = new UserActionTab(
              GetTranslation.Designs,
              groups
            );
            _menu.ItemsSource = uat.GetRadMenuItems(null);
          }
        });
      }
    }
  }
}
