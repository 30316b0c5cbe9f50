/*
 * Backs a dialog that lists the styles of a StyleCollection, grouped by fusion catalogue version,
 * against a given set of design ids. On load it queries those designs, gives each one the styles
 * that have a unit for that design, and builds one catalogue group per version from the same
 * design list. Accept and Cancel report true or false through the DialogClosed callback.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.UI.Helpers;
using Common.UITelerik.Interfaces;
using Microsoft.EntityFrameworkCore;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class SelectModifiedStylesViewModel : EntityEditorViewModelBase<StyleCollection>
    {
        /// <summary>
        /// Context used for the design and style queries during load.
        /// </summary>
        private IDataContext _context;
        private List<int> _selectedDesignIds;
        private List<CatalogueGroupViewModel> _catalogues;

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public Action<bool> DialogClosed { get; set; }

        public List<CatalogueGroupViewModel> Catalogues
        {
            get { return _catalogues; }
            set
            {
                _catalogues = value;
                OnPropertyChanged(nameof(Catalogues));
            }
        }

        /// <summary>
        /// A top-level editor: no parent view model is passed to the base.
        /// </summary>
        public SelectModifiedStylesViewModel(IDataContext context, CommonUiServices commonServices, List<int> selectedDesignIds, StyleCollection selection)
            : base(null, commonServices, selection)
        {
            _context = context;
            _selectedDesignIds = selectedDesignIds;

            AcceptCommand = new DelegateCommand(AcceptCommand_Execute, AcceptCommand_CanExecute);
            CancelCommand = new DelegateCommand(CancelCommand_Execute);


            _catalogues = new List<CatalogueGroupViewModel>();
        }

        protected override Task<StyleCollection> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            // Each distinct catalogue version becomes one key; the styles under it are passed to
            // that catalogue's group.
            var stylesPerCatalogue = Entity.Styles.GroupBy(x => x.FusionCatalogue).ToDictionary(x => x.Key, x => x.ToList());

            List<CatalogueGroupViewModel> catalogues = new List<CatalogueGroupViewModel>();

            // Only designs whose id is in the list given to the constructor take part.
            List<Design> designs = _context.GetQuery<Design>().Where(x => _selectedDesignIds.Contains(x.Id)).ToList();

            foreach (Design design in designs)
            {
                // Selection values and their colors are loaded eagerly because the selection value
                // groups read them from PrivateStyles; this runs one query per design.
                List<Style> validStyles = _context.GetQuery<Style>().Include(x => x.SelectedSelectionValues).ThenInclude(y => y.SelectedColors).Where(x => x.Units.Any(y => y.DesignId == design.Id)).ToList();
                design.PrivateStyles = validStyles;
            }

            foreach (FusionCatalogueVersion fcv in stylesPerCatalogue.Keys)
            {
                // Every catalogue group receives the same design list, each design already
                // carrying its styles.
                catalogues.Add(new CatalogueGroupViewModel(_context, this, CommonServices, designs, fcv, stylesPerCatalogue[fcv]));
            }

            // Set through the property so the view is notified of the new list.
            Catalogues = catalogues;

            // All work above is synchronous; the entity is returned unchanged as a completed task.
            return Task.FromResult(Entity);
        }



        private bool AcceptCommand_CanExecute(object obj)
        {
            // Accept is always enabled.
            return true;
        }

        private void AcceptCommand_Execute(object obj)
        {
            // If no callback is set, closing does nothing.
            DialogClosed?.Invoke(true);
        }

        private void CancelCommand_Execute(object obj)
        {
            DialogClosed?.Invoke(false);
        }
    }
}
