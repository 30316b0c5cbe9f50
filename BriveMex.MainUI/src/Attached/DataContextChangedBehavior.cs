/*
 * Runs the LoadedCommand of a UserControl's view model when the control loads while visible, when
 * it becomes visible, or when it gets a new DataContext while visible. The visibility, DataContext
 * and Unloaded handlers are hooked only on Loaded. Unloading unhooks them and subscribes to Loaded
 * again, so the next load hooks them anew.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Common.UITelerik.Interfaces;

namespace BriveMex.MainUI.Attached
{

  public class DataContextChangedBehavior : Behavior<UserControl>
  {

    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.Loaded += AssociatedObject_Loaded;
    }

    protected override void OnDetaching()
    {
      Clean();
      base.OnDetaching();
    }

    private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
    {
      // Re-arms Loaded so a control that is shown again gets its handlers and its command run once
      // more.
      AssociatedObject.Loaded += AssociatedObject_Loaded;
      Clean();
    }

    private void Clean()
    {
      AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
      AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;
      AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
    }

    private void AssociatedObject_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      // Unsubscribing itself keeps a later load from adding the three handlers twice.
      AssociatedObject.Loaded -= AssociatedObject_Loaded;

      AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
      AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
      AssociatedObject.Unloaded += AssociatedObject_Unloaded;

      var uc = (UserControl)sender;
      // This handler checks the Visibility setting, while the other two use IsVisible.
      if (uc.Visibility == Visibility.Visible)
      {
        var vmExt = uc.DataContext as IViewModelBaseExtension;

        if (vmExt != null)
          vmExt.LoadedCommand.Execute(null);
      }
    }

    private static void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      var uc = (UserControl)sender;
      // A null DataContext, or one that lacks the interface, runs nothing.
      if (e.NewValue is IViewModelBaseExtension viewModelBase && uc.IsVisible)
        viewModelBase.LoadedCommand.Execute(null);
    }

    private static void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      var uc = (UserControl)sender;
      // Only the change to visible runs the command; hiding the control does nothing.
      if ((bool)e.NewValue)
      {
        var vmExt = uc.DataContext as IViewModelBaseExtension;

        if (vmExt != null)
          vmExt.LoadedCommand.Execute(null);
      }
    }
  }
}
