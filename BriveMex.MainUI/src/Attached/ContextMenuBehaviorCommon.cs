/*
 * Base behavior that creates a RadContextMenu for the control it is attached to and leaves the
 * subclass's Opening handler to fill the items. Detaching unhooks both handlers and removes the
 * menu, and the Closed handler clears the items after each use.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Attached
{
  /// <summary>
  ///   http://www.telerik.com/forums/context-menu-with-behaviors
  /// </summary>
  public abstract class ContextMenuBehaviorCommon : Behavior<Control>
  {
    protected RadContextMenu? _menu;
    protected abstract void RadContextMenu_Opening(object sender, RadRoutedEventArgs e);

    protected override void OnAttached()
    {
      base.OnAttached();

      _menu = new RadContextMenu();
      RadContextMenu.SetContextMenu(AssociatedObject, _menu);
      _menu.Opening += RadContextMenu_Opening;
      _menu.Closed += RadContextMenu_Closed;
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();

      if (_menu != null)
      {
        _menu.Opening -= RadContextMenu_Opening;
        _menu.Closed -= RadContextMenu_Closed;
        _menu = null;
        // _menu is nulled first, so this call passes null and takes the menu off the control.
        RadContextMenu.SetContextMenu(AssociatedObject, _menu);
      }
    }

    /// <summary>
    /// Leaves the menu empty between openings, so each Opening handler has to set ItemsSource
    /// again.
    /// </summary>
    private void RadContextMenu_Closed(object sender, RoutedEventArgs e)
    {
      // This is a totally stupid but effective way to force the binding update
      _menu.ItemsSource = null;
    }
  }
}
