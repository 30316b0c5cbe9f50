using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace Common.UITelerik.Interfaces
{
    /// <summary>
    /// A view model of the framework: property notifications with chains, commands re-evaluated on
    /// change, a busy state and a refresh that loads in the background.
    /// </summary>
    public interface IViewModelBaseExtension : INotifyPropertyChanged
    {
        IViewModelBaseExtension Parent { get; }

        bool IsBusy { get; set; }

        List<DelegateCommand> Commands { get; }

        bool IsAutoInvalidateEnabled { get; set; }

        bool? DialogResult { get; set; }

        DelegateCommand LoadedCommand { get; }

        void OnPropertyChanged([CallerMemberName] string propertyName = null);

        void OnPropertyChanged(List<string> calledProperties, [CallerMemberName] string propertyName = null, bool fullRefresh = false);

        void OnPropertyChangedPublic(string propertyName = null);

        void InvalidateCommands();

        Task Refresh(bool busyIndicator = true, bool minorRefresh = false, System.Action callback = null, bool reset = false, bool useLock = true);

        void Close();

        /// <summary>
        /// Raised by Close, for the window hosting the view model.
        /// </summary>
        event System.EventHandler RequestClose;
    }
}
