using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace Common.UITelerik.Interfaces
{
    /// <summary>
    /// A view model shown in the main area: it brings its own ribbon tabs and the view models of
    /// the properties panel.
    /// </summary>
    public interface IMainAreaViewModel : IViewModelBaseExtension
    {
        IEnumerable<RadRibbonTab> RibbonTabs { get; }

        IEnumerable<IViewModelBaseExtension> PropertyViewModels { get; }
    }
}
