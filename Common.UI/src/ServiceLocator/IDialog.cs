namespace Common.UI.ServiceLocator
{
    /// <summary>
    /// Shows a view model in a dialog window; the window finds the view model's view by its
    /// DataTemplate.
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        /// Shows the view model, modal by default, and gives the window's DialogResult. A null size
        /// fits the window to its content.
        /// </summary>
        bool? ShowDialog<TViewModel>(TViewModel viewModel, int? width = null, int? height = null, bool isModal = true, bool canResize = true) where TViewModel : MVVM.ViewModelBase;
    }
}
