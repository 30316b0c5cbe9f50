using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.UITelerik.Interfaces;
using Microsoft.Win32;
using Telerik.Windows.Controls;

namespace Common.UITelerik.Dialogs
{
    /// <summary>
    /// The program's IDialogService: a view model is shown in a modal Telerik window hosting its
    /// view (the class named like the view model with "View" for "ViewModel", in the same
    /// namespace or in the Views namespace beside its ViewModels one; else whatever DataTemplate
    /// the resources give the view model). The view model's Close closes the window.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// The answer to a confirm dialog.
        /// </summary>
        public enum Result
        {
            None,
            Ok,
            Cancel,
            Yes,
            No
        }

        public bool? ShowModalDialog(IViewModelBaseExtension viewModel, string title = null, double? width = null, double? height = null, double? maximumWidth = null)
        {
            return OnUIThread(() =>
            {
                var window = new RadWindow { Header = title ?? string.Empty };
                if (maximumWidth.HasValue)
                    window.MaxWidth = maximumWidth.Value;
                return ShowInWindow(window, viewModel, width, height);
            });
        }

        public bool? ShowModalRibbonDialog(IViewModelBaseExtension viewModel, double? width = null, double? height = null)
        {
            return OnUIThread(() => ShowInWindow(new RadRibbonWindow(), viewModel, width, height));
        }

        public Result ShowConfirmDialog(string title, string message)
        {
            return OnUIThread(() =>
            {
                var answer = ShowMessage(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question);
                return answer == MessageBoxResult.Yes ? Result.Yes : Result.No;
            });
        }

        public void ShowAlertDialog(string message)
        {
            OnUIThread(() => ShowMessage(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning));
        }

        public void ShowErrorDialog(string message)
        {
            OnUIThread(() => ShowMessage(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error));
        }

        public void ShowErrorDialog(Exception exception)
        {
            ShowErrorDialog(exception.Message);
        }

        public void ShowCorrectErrorDialog(string errorInfo, string message)
        {
            ShowErrorDialog(message + Environment.NewLine + Environment.NewLine + errorInfo);
        }

        public string ShowOpenFileDialog(Func<OpenFileDialog> createDialog)
        {
            return OnUIThread(() =>
            {
                var dialog = createDialog();
                return dialog.ShowDialog(ActiveWindow()) == true ? dialog.FileName : null;
            });
        }

        public string ShowSaveFileDialog(Func<SaveFileDialog> createDialog)
        {
            return OnUIThread(() =>
            {
                var dialog = createDialog();
                return dialog.ShowDialog(ActiveWindow()) == true ? dialog.FileName : null;
            });
        }

        private static bool? ShowInWindow(Window window, IViewModelBaseExtension viewModel, double? width, double? height)
        {
            var view = CreateView(viewModel);
            view.DataContext = viewModel;
            window.Content = view;
            window.DataContext = viewModel;
            window.Owner = ActiveWindow();
            window.WindowStartupLocation = window.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            if (width.HasValue)
                window.Width = width.Value;
            if (height.HasValue)
                window.Height = height.Value;
            if (!width.HasValue && !height.HasValue)
                window.SizeToContent = SizeToContent.WidthAndHeight;
            else if (!width.HasValue)
                window.SizeToContent = SizeToContent.Width;
            else if (!height.HasValue)
                window.SizeToContent = SizeToContent.Height;

            bool closedByViewModel = false;
            EventHandler onRequestClose = (sender, e) =>
            {
                closedByViewModel = true;
                window.Close();
            };
            viewModel.RequestClose += onRequestClose;
            try
            {
                bool? windowResult = window.ShowDialog();
                return closedByViewModel ? viewModel.DialogResult : windowResult;
            }
            finally
            {
                viewModel.RequestClose -= onRequestClose;
            }
        }

        /// <summary>
        /// The view of the view model by name: FooViewModel gives FooView, looked for in the view
        /// model's namespace, in its ".ViewModels" namespace turned ".Views", and then anywhere in
        /// its assembly. Without one, a ContentControl shows the view model by its DataTemplate.
        /// </summary>
        private static FrameworkElement CreateView(object viewModel)
        {
            for (var type = viewModel.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                var name = type.Name;
                var tick = name.IndexOf('`');
                if (tick >= 0)
                    name = name.Substring(0, tick);
                if (!name.EndsWith("ViewModel"))
                    continue;

                var viewName = name.Substring(0, name.Length - "ViewModel".Length) + "View";
                var ns = type.Namespace ?? string.Empty;
                var candidates = new[]
                {
                    ns + "." + viewName,
                    ns.Replace(".ViewModels", ".Views") + "." + viewName
                };
                var viewType = candidates.Select(x => type.Assembly.GetType(x)).FirstOrDefault(x => x != null)
                    ?? type.Assembly.GetTypes().FirstOrDefault(x => x.Name == viewName && typeof(FrameworkElement).IsAssignableFrom(x));
                if (viewType != null && typeof(FrameworkElement).IsAssignableFrom(viewType))
                    return (FrameworkElement)Activator.CreateInstance(viewType);
            }
            return new ContentControl { Content = viewModel };
        }

        private static MessageBoxResult ShowMessage(string message, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            var owner = ActiveWindow();
            return owner != null
                ? MessageBox.Show(owner, message, title, buttons, image)
                : MessageBox.Show(message, title, buttons, image);
        }

        private static Window ActiveWindow()
        {
            var application = Application.Current;
            if (application == null)
                return null;
            return application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) ?? application.MainWindow;
        }

        private static T OnUIThread<T>(Func<T> func)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                return func();
            return dispatcher.Invoke(func);
        }

        private static void OnUIThread(Action action)
        {
            OnUIThread(() =>
            {
                action();
                return true;
            });
        }
    }
}
