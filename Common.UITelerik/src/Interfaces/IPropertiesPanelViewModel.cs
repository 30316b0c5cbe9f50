namespace Common.UITelerik.Interfaces
{
    /// <summary>
    /// A view model shown in the properties panel beside the main area.
    /// </summary>
    public interface IPropertiesPanelViewModel : IViewModelBaseExtension
    {
    }
}
