/*
 * Wraps one fusion catalogue version for editing. Its id, name, version and creation date are read
 * straight from the entity, while the archived flag and supplier are writable and saved
 * automatically when they change. The supplier choices are loaded once, when the object is built.
 * On save, the stored row is re-read and updated, but un-archiving is refused when another active
 * row already has the same unique id and version.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using ZALRIRO.Common.Utils;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Interfaces;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls.GridView;
using Common.UITelerik.Dialogs;
using Tomers.WPF.Localization;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Models;
using System.Linq.Expressions;

namespace BriveMex.MainUI.ViewModels
{
    public class FusionCatalogueViewModel : EntityEditorViewModelBase<FusionCatalogueVersion>
    {
        private ObservableCollection<Supplier> _suppliers;

        public FusionCatalogueViewModel(IEntityEditorViewModelBase parent, CommonUiServices commonServices,
            FusionCatalogueVersion catalogue)
            : base(parent, commonServices, catalogue)
        {
            // Changes to these property names trigger an automatic save, so they must match the
            // strings passed to OnPropertyChanged in the setters below.
            AutoSaveProperties.Add("IsArchived");
            AutoSaveProperties.Add("Supplier");
            IsAutoSaveEnabled = true;
            using (var context = commonServices.DataContextFactory.GetContext())
            {
                // The supplier list is read once here and is not reloaded anywhere in this class.
                Suppliers = new ObservableCollection<Supplier>(context.GetQuery<Supplier>().ToList());
            }
        }

        public long UniqueId => Entity.UniqueCatalogueId;
        public string Name => Entity.Name;
        public string Version => Entity.Version;
        public DateTime AddedDate => Entity.CreatedDate;

        public bool IsArchived
        {
            get { return Entity.IsArchived; }
            set
            {
                Entity.IsArchived = value;
                OnPropertyChanged("IsArchived");
            }
        }

        /// <summary>
        /// Holds the supplier id rather than a Supplier object; null means no supplier is set.
        /// </summary>
        public int? Supplier
        {
            get { return Entity.SupplierId; }
            set
            {
                Entity.SupplierId = value;
                OnPropertyChanged("Supplier");
            }
        }
        public ObservableCollection<Supplier> Suppliers
        {
            get { return _suppliers; }
            set 
            {
                _suppliers = value;
                OnPropertyChanged("Suppliers");
            }
        }

        protected override FusionCatalogueVersion EntityFromViewModel(IDataContext context)
        {
            // The entity is fetched again from the given context so that only the two editable
            // fields are copied onto the tracked row.
            var catalogue = context.GetQuery<FusionCatalogueVersion>().FirstOrDefault(x => x.Id == Id);
            if (catalogue != null)
            {
                // Only the archived-to-active change is checked, for example a stored row with
                // IsArchived true that the user has just unchecked; archiving or leaving the state
                // unchanged skips the query.
                if (catalogue.IsArchived && !IsArchived)
                {
                    if (context.GetQuery<FusionCatalogueVersion>().Where(x => x.UniqueCatalogueId == catalogue.UniqueCatalogueId && x.Version == catalogue.Version &&
                        !x.IsArchived && x.Id != catalogue.Id).ToList().Count > 0)
                    {
                        var message = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.FusionCatalogueManagerViewModel.Text.DuplicateCatalogueError", "Text", "Luettelo samalla ID:llä ja versiolla on jo olemassa!");
                        _dialogService.ShowErrorDialog(message);
                        // The flag is set back to archived and the stored row is returned without
                        // changes, so a supplier edited in the same save is not written either.
                        IsArchived = true;
                        return catalogue;
                    }
                }

                catalogue.IsArchived = IsArchived;
                catalogue.SupplierId = Supplier;
            }
            return catalogue;
        }
    }
}
