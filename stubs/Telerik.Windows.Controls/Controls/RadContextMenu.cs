// Stand-in for Telerik UI for WPF's RadContextMenu, which no registry here serves.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A context menu attached to an element with SetContextMenu. Before it opens it raises Opening
    /// (handling that event keeps it shut), and GetClickedElement gives the element under the click.
    /// </summary>
    public class RadContextMenu : ContextMenu
    {
        public static readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu), new PropertyMetadata(null, OnContextMenuChanged));

        public event RadRoutedEventHandler Opening;

        private DependencyObject _clickedElement;

        public static RadContextMenu GetContextMenu(DependencyObject element)
        {
            return (RadContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, RadContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }

        /// <summary>The element of type T at or above the element that was clicked to open the menu.</summary>
        public T GetClickedElement<T>() where T : DependencyObject
        {
            if (_clickedElement is T self)
                return self;
            return _clickedElement?.ParentOfType<T>();
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FrameworkElement element)
                return;
            if (e.OldValue != null)
                element.ContextMenuOpening -= Element_ContextMenuOpening;
            element.ContextMenu = (RadContextMenu)e.NewValue;
            if (e.NewValue != null)
                element.ContextMenuOpening += Element_ContextMenuOpening;
        }

        private static void Element_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var menu = GetContextMenu(element);
            if (menu == null)
                return;
            menu._clickedElement = (e.OriginalSource as DependencyObject) ?? Mouse.DirectlyOver as DependencyObject;
            var args = new RadRoutedEventArgs(ContextMenuOpeningEvent, menu);
            menu.Opening?.Invoke(menu, args);
            if (args.Handled)
                e.Handled = true;
        }
    }
}
