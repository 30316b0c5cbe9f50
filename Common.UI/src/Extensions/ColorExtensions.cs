namespace Common.UI.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The same colour as a WPF colour; its ToString gives "#AARRGGBB".
        /// </summary>
        public static System.Windows.Media.Color ToMediaColor(this System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Whether black text reads better than white on this colour: its perceived brightness
        /// (ITU-R BT.601 weights) is above the middle.
        /// </summary>
        public static bool RequiresBlackForeground(this System.Windows.Media.Color color)
        {
            return color.R * 0.299 + color.G * 0.587 + color.B * 0.114 > 127.5;
        }
    }
}
