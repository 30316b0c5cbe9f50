/*
 * Backs a dialog that creates a new Style inside a given StyleCollection: the user picks a
 * catalogue and may mark the style as default. Order 0 marks a catalogue's default style, so the
 * default option is offered only while no style of that catalogue in the collection has Order 0.
 * CreateCommand fills in the catalogue id and order and raises DialogClosed with true;
 * CancelCommand raises it with false.
 */
using Common.DataModel.Interfaces;
using Common.UI.Helpers;
using Common.UITelerik.Dialogs;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using Style = BriveMex.DataModel.Entities.Style;

namespace BriveMex.MainUI.ViewModels
{
    public class NewStyleViewModel : EntityEditorViewModelBase<Style>
    {
        private IEnumerable<FusionCatalogueVersion> _catalogues;
        private bool _isDefault;
        public DelegateCommand CreateCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public event EventHandler<Common.UI.Helpers.EventArgs<bool>> DialogClosed;

        public IEnumerable<FusionCatalogueVersion> Catalogues
        {
            get
            {
                return _catalogues;
            }
            set
            {
                _catalogues = value;
                OnPropertyChanged(nameof(Catalogues));
            }
        }

        /// <summary>
        /// Stored on the entity; changing it also raises CatalogueHasNoDefault so the view re-reads
        /// whether the default option applies.
        /// </summary>
        public FusionCatalogueVersion Catalogue
        {
            get
            {
                return Entity.FusionCatalogue;
            }
            set
            {
                Entity.FusionCatalogue = value;
                OnPropertyChanged(nameof(Catalogue));
                OnPropertyChanged(nameof(CatalogueHasNoDefault));
            }
        }

        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }
            set
            {
                _isDefault = value;
                OnPropertyChanged(nameof(IsDefault));
            }
        }
        /// <summary>
        /// True only when a catalogue is chosen and none of its styles in the collection has Order
        /// 0. Reading it also clears IsDefault when the result is false, so a default choice left
        /// over from an earlier catalogue does not survive the change.
        /// </summary>
        public bool CatalogueHasNoDefault
        {
            get
            {
                var result = false;
                if (Catalogue != null)
                {
                    result = !CurrentStylesForCatalogue.Any(x => x.Order == 0);
                }
                if(!result && IsDefault)
                {
                    IsDefault = false;
                }
                return result;
            }
        }

        /// <summary>
        /// Requires Catalogue to be set, since it reads Catalogue.Id.
        /// </summary>
        public List<Style> CurrentStylesForCatalogue
        {
            get
            {
                return Entity.StyleCollection.Styles.Where(x => x.FusionCatalogueId == Catalogue.Id).ToList();
            }
        }

        /// <summary>
        /// Entity is a new Style attached to the given collection, with an empty selection value
        /// list.
        /// </summary>
        public NewStyleViewModel(EditSelectionsViewModel parent, CommonUiServices commonServices, StyleCollection selection)
          : base(parent, commonServices, new Style())
        {
            Entity.StyleCollection = selection;
            Entity.SelectedSelectionValues = new List<SelectedSelectionValue>();
            this.CreateCommand = new DelegateCommand(CreateCommand_Execute, CreateCommand_CanExecute);
            this.CancelCommand = new DelegateCommand(CancelCommand_Execute);
        }

        private bool CreateCommand_CanExecute(object obj)
        {
            return true;
        }

        private void CreateCommand_Execute(object obj)
        {
            // CanExecute always returns true, so without a chosen catalogue the command does nothing.
            if (Entity.FusionCatalogue == null)
            {
                return;
            }
            Entity.FusionCatalogueId = Entity.FusionCatalogue.Id;
            if (_isDefault)
            {
                Entity.Order = 0;
            }
            else if (CurrentStylesForCatalogue.Count > 0)
            {
                Entity.Order = CurrentStylesForCatalogue.Select(x => x.Order).Max() + 1;
            }
            else
            {
                Entity.Order = 1;
            }
            // DialogClosed is invoked directly, so a handler must be subscribed before either
            // command runs.
            DialogClosed.Invoke(this, EventArgsFactory.Create(true));
        }

        private void CancelCommand_Execute(object obj)
        {
            DialogClosed.Invoke(this, EventArgsFactory.Create(false));
        }
    }
}
