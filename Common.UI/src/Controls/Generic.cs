using System.Windows;

namespace Common.UI.Controls
{
    /// <summary>
    /// A Uid attached to any element, e.g. the property path a generated grid column shows.
    /// </summary>
    public static class Generic
    {
        public static readonly DependencyProperty UidProperty = DependencyProperty.RegisterAttached(
            "Uid", typeof(string), typeof(Generic), new PropertyMetadata(null));

        public static string GetUid(DependencyObject obj) => (string)obj.GetValue(UidProperty);

        public static void SetUid(DependencyObject obj, string value) => obj.SetValue(UidProperty, value);
    }
}
