using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.Attached
{
  /// <summary>
  /// Set on a grid or a tree, lets a row be dragged onto another row with WPF's own drag and
  /// drop. The drop runs DropCommand (with the drop's DragEventArgs) first, then removes the
  /// dragged item from its bound list and inserts it where the target row's item was (in a tree,
  /// the target's list may be another node's children).
  /// </summary>
  public static class RowReorder
  {
    public static readonly DependencyProperty DropCommandProperty =
      DependencyProperty.RegisterAttached("DropCommand", typeof(ICommand), typeof(RowReorder), new PropertyMetadata(null, OnDropCommandChanged));

    private static FrameworkElement _pressedRow;
    private static Point _pressedAt;

    public static ICommand GetDropCommand(DependencyObject element) => (ICommand)element.GetValue(DropCommandProperty);

    public static void SetDropCommand(DependencyObject element, ICommand value) => element.SetValue(DropCommandProperty, value);

    private static void OnDropCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is ItemsControl control && e.OldValue == null)
      {
        control.AllowDrop = true;
        control.PreviewMouseLeftButtonDown += (s, args) => { _pressedRow = RowAt(args.OriginalSource); _pressedAt = args.GetPosition(null); };
        control.PreviewMouseLeftButtonUp += (s, args) => _pressedRow = null;
        control.PreviewMouseMove += OnPreviewMouseMove;
        control.Drop += OnDrop;
      }
    }

    /// <summary>The grid row or tree item that holds the element, if any.</summary>
    private static FrameworkElement RowAt(object source)
    {
      for (var element = source as DependencyObject; element != null; element = Common.UI.Helpers.UIHelper.GetParentObject(element))
      {
        if (element is GridViewRowItem || element is TreeViewItem)
          return (FrameworkElement)element;
      }
      return null;
    }

    private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
    {
      var moved = e.GetPosition(null) - _pressedAt;
      if (e.LeftButton == MouseButtonState.Pressed && _pressedRow != null
        && (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance))
      {
        var row = _pressedRow;
        _pressedRow = null;
        DragDrop.DoDragDrop(row, new DataObject(nameof(RowReorder), row), DragDropEffects.Move);
      }
    }

    private static void OnDrop(object sender, DragEventArgs e)
    {
      var dragged = e.Data.GetData(nameof(RowReorder)) as FrameworkElement;
      var target = RowAt(e.OriginalSource);
      // Nothing moves onto itself or into its own subtree, nor comes from another control.
      if (dragged == null || target == null || dragged.IsAncestorOf(target) || !((Visual)sender).IsAncestorOf(dragged))
        return;
      var from = (IList)ItemsControl.ItemsControlFromItemContainer(dragged).ItemsSource;
      var to = (IList)ItemsControl.ItemsControlFromItemContainer(target).ItemsSource;
      var index = to.IndexOf(target.DataContext);
      GetDropCommand((DependencyObject)sender).Execute(e);
      from.Remove(dragged.DataContext);
      to.Insert(index, dragged.DataContext);
    }
  }
}
