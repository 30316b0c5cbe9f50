using Common.UI.MVVM;
using Common.Utils.Misc;

namespace Common.UI.Helpers
{
    /// <summary>
    /// Starts a full refresh of a view model: its property notifications are held back until the
    /// returned wrapper is disposed, which then raises one notification for all properties.
    /// </summary>
    public static class FullRefreshHelper
    {
        public static UsingWrapper<ViewModelBase> New(ViewModelBase viewModel)
        {
            viewModel.OnGoingFullRefresh = true;
            return new UsingWrapper<ViewModelBase>(viewModel, vm => vm.OnGoingFullRefresh = false);
        }
    }
}
