/*
 * A splash window whose layout root binds to the window itself, so that its XAML can show the
 * ImageSource property.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Common.UI.Helpers;

namespace Common.UI.Controls
{
    /// <summary>
    /// Interaction logic for SplashScreenWindow.xaml
    /// </summary>
    public partial class SplashScreenWindow : Window
    {
        public static readonly DependencyProperty ImageSourceProperty = UIHelper.RegisterDependencyProperty(null, nameof(ImageSourceProperty));
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public SplashScreenWindow()
        {
            InitializeComponent();

            LayoutRoot.DataContext = this;
        }
    }
}
