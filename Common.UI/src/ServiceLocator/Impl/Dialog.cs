using System;
using System.Linq;
using System.Windows;
using Common.UI.MVVM;
using Common.UI.Windows;

namespace Common.UI.ServiceLocator.Impl
{
    /// <summary>
    /// IDialog implementation for WPF applications: hosts the view model in a WindowDialog (whose
    /// DataTemplates give the view), titled with its Display, owned by the active window. The view
    /// model's Close() closes the window.
    /// </summary>
    public class Dialog : IDialog
    {
        public bool? ShowDialog<TViewModel>(TViewModel viewModel, int? width = null, int? height = null, bool isModal = true, bool canResize = true) where TViewModel : ViewModelBase
        {
            var window = new WindowDialog
            {
                DialogContent = viewModel,
                Title = viewModel.Display,
                Owner = Application.Current?.Windows.Cast<Window>().FirstOrDefault(x => x.IsActive),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            window.SetSize(width, height, canResize);

            EventHandler requestClose = (s, e) => window.Close();
            viewModel.RequestClose += requestClose;
            window.Closing += viewModel.OnClosing;
            window.Closed += (s, e) =>
            {
                viewModel.RequestClose -= requestClose;
                window.Closing -= viewModel.OnClosing;
            };
            viewModel.Presenter = window;

            if (!isModal)
            {
                window.Show();
                return null;
            }
            return window.ShowDialog();
        }
    }
}
