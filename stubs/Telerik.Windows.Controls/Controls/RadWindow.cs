// Stand-in for Telerik UI for WPF's RadWindow, which no registry here serves.
using System.Windows;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A window whose Header is its title.
    /// </summary>
    public class RadWindow : Window
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(RadWindow), new PropertyMetadata(null, OnHeaderChanged));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadWindow)d).Title = e.NewValue?.ToString();
        }
    }
}
