/*
 * A UniformGrid that arranges its visible children as a single row or a single column of equal
 * cells, depending on Orientation. The cell count is recounted after every layout pass and
 * whenever a property registered with ParametersChanged changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common.UI.Helpers;

namespace Common.UI.Controls
{
    public class UniformStackPanel : UniformGrid
    {
        public static readonly DependencyProperty OrientationProperty =
            UIHelper.RegisterDependencyProperty(
                new FrameworkPropertyMetadata(Orientation.Horizontal, ParametersChanged),nameof(OrientationProperty));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public UniformStackPanel()
        {
            // Visibility can change without any property on this panel changing, so the count is
            // redone after each layout pass.
            LayoutUpdated += UniformStackPanel_LayoutUpdated;
        }

        private void UniformStackPanel_LayoutUpdated(object sender, EventArgs e)
        {
            CalculateLength();
        }

        private void UniformStackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            CalculateLength();
        }

        private static void ParametersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UniformStackPanel).CalculateLength();            
        }

        private void CalculateLength()
        {
            // Only children with IsVisible are counted, so collapsed or hidden ones get no cell:
            // three children with one collapsed, laid out horizontally, give Columns 2 and Rows 1.
            int visibleChildren = 0;
            foreach (UIElement child in Children)
            {
                if (child.IsVisible)
                    visibleChildren++;
            }

            if (Orientation == Orientation.Horizontal)
            {
                Columns = visibleChildren;
                Rows = 1;
            }
            else
            {
                Rows = visibleChildren;
                Columns = 1;
            }
        }
    }
}
