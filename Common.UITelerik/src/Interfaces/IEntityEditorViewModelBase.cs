namespace Common.UITelerik.Interfaces
{
    /// <summary>
    /// A view model editing one entity, known by its Id.
    /// </summary>
    public interface IEntityEditorViewModelBase : IViewModelBaseExtension
    {
        int Id { get; }
    }
}
