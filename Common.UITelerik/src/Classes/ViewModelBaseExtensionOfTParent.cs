/*
 * Gives a view model its parent typed as TParent. The constructor also hands that parent to the
 * base, so Parent and ParentViewModel are the same object.
 */
using Common.UITelerik.Interfaces;
using ZALRIRO.Common.Utils;

namespace Common.UITelerik.Classes
{
    /// <summary>
    /// A view model that knows its parent by type.
    /// </summary>
    public abstract class ViewModelBaseExtension<TParent> : ViewModelBaseExtension
        where TParent : IViewModelBaseExtension
    {
        public TParent ParentViewModel { get; }

        protected ViewModelBaseExtension(TParent parent, ILogWriterFactory logWriterFactory, IDialogService dialogService)
            : base(parent, logWriterFactory, dialogService)
        {
            // This typed copy lets subclasses reach TParent members without casting Parent.
            ParentViewModel = parent;
        }
    }
}
