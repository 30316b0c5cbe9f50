/*
 * Gives pop-up windows a padded frame with a soft grey shadow once they load, and lets the user
 * drag such a window by holding the left mouse button on that frame.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Common.UI
{
    /// <summary>
    /// Interaction logic for ResourceDictionary.xaml
    /// </summary>
    public partial class ResourceDictionary : System.Windows.ResourceDictionary
    {
        private void WindowStyle_Popup_Loaded(object sender, RoutedEventArgs e)
        {
            var window = (Window)sender;
            var windowContent = window.Content;

            var border = new Border();
            // The content is detached from the window before it becomes the border's child,
            // because a WPF element can have only one logical parent.
            window.Content = null;
            border.Child = (UIElement)windowContent;
            border.Padding = new Thickness(15);
            border.Effect = new DropShadowEffect() { BlurRadius = 10, ShadowDepth = 0, Color = Color.FromRgb(170, 170, 170) };
            border.MouseLeftButtonDown += WindowStyle_PopUp_Border_MouseLeftButtonDown;
            window.Content = border;
        }

        private void WindowStyle_PopUp_Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Parent is the window because the Loaded handler set this border as the window's
            // content.
            var window = (Window)((System.Windows.Controls.Border)sender).Parent;
            window.DragMove();
        }
    }
}
