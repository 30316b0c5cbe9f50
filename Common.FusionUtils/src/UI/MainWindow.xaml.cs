using System.Windows;

namespace Common.FusionUtils.UI
{
    /// <summary>
    /// The window the scripts show inside Fusion: its Content is a view model, shown through the
    /// window's data templates.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
