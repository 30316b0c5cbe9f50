/*
 * Code-behind for a date range prompt that puts keyboard focus on the start date field once the
 * control is loaded, so typing can begin at once.
 */
using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for DateRangePromptView.xaml
    /// </summary>
    public partial class DateRangePromptView : UserControl
    {
        public DateRangePromptView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DateFromCtrl.Focus();
        }
    }
}
