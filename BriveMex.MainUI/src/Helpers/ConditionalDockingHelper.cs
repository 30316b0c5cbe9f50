using BriveMex.MainUI.Models;
using System.Windows;

namespace BriveMex.MainUI.Helpers
{
    public static class ConditionalDockingHelper
    {
        /// <summary>
        /// Elements never set return the metadata default, PaneType.Normal. obj must be non-null.
        /// </summary>
        public static PaneType GetPaneType(DependencyObject obj)
        {
            return (PaneType)obj.GetValue(PaneTypeProperty);
        }

        public static void SetPaneType(DependencyObject obj, PaneType value)
        {
            obj.SetValue(PaneTypeProperty, value);
        }

        // Using a DependencyProperty as the backing store for PaneType.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PaneTypeProperty =
            DependencyProperty.RegisterAttached("PaneType", typeof(PaneType), typeof(ConditionalDockingHelper), new PropertyMetadata(PaneType.Normal));
    }
}
