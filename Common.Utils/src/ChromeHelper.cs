using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Common.Utils
{
    /// <summary>
    /// Window chrome helpers.
    /// </summary>
    public static class ChromeHelper
    {
        /// <summary>
        /// The icon of the assembly's file as a WPF image, or null when it has none.
        /// </summary>
        public static ImageSource GetAssemblyIcon(Assembly assembly)
        {
            var location = assembly?.Location;
            if (string.IsNullOrEmpty(location))
            {
                return null;
            }

            using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(location))
            {
                if (icon == null)
                {
                    return null;
                }
                var image = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                image.Freeze();
                return image;
            }
        }
    }
}
