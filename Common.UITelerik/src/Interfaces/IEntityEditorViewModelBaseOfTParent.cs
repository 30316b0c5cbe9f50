namespace Common.UITelerik.Interfaces
{
    /// <summary>
    /// An entity editor that knows its parent by type.
    /// </summary>
    public interface IEntityEditorViewModelBase<TParent> : IEntityEditorViewModelBase
        where TParent : IViewModelBaseExtension
    {
        TParent ParentViewModel { get; }
    }
}
