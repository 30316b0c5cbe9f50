/*
 * Base for the style collection view models. It keeps the data context for subclasses to use and
 * exposes the collection's name for binding, raising a change notification whenever the name is
 * set.
 */
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public abstract class StyleCollectionViewModel : EntityObjectManagerViewModel<StyleViewModel, StyleCollection, IViewModelBaseExtension>
    {
        protected IDataContext _context;

        public string Name
        {
            // Returns null while no entity is set, but the setter writes to Entity without that
            // check, so Entity must be set first.
            get { return Entity?.Name; }
            set
            {
                Entity.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Returns null here; EditSelectionPropertiesViewModel overrides it with a real delete
        /// command.
        /// </summary>
        public override DelegateCommand DeleteItemsCommand
        {
            get { return null; }
        }

        public StyleCollectionViewModel(
                IViewModelBaseExtension parent,
                Helpers.CommonUiServices commonServices,
                Common.DataModel.Interfaces.IDataContext context,
                StyleCollection selection
            ) : base(parent, commonServices, selection, true)
        {
            SetParentAsBusy = true;
            _context = context;
        }
    }
}
