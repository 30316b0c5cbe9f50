/*
 * Keeps the Subprogresses element 20 units narrower than the control on every size change; for
 * example, an ActualWidth of 400 gives it a width of 380.
 */
using System.Windows;
using System.Windows.Controls;

namespace Common.UITelerik.Dialogs
{
    /// <summary>
    /// Interaction logic for ProgressDialogView.xaml
    /// </summary>
    public partial class ProgressDialogView : UserControl
    {
        public ProgressDialogView()
        {
            InitializeComponent();
            this.SizeChanged += ProgressDialogView_SizeChanged;
        }

        private void ProgressDialogView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Subprogresses.Width = this.ActualWidth - 20;
        }
    }
}
