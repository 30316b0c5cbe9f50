/*
 * Shows every stored FusionCatalogueVersion as a FusionCatalogueViewModel row and adds catalogues
 * from files the user picks. OnRefresh first re-evaluates the program-folder rights flag that
 * AddCatalogue_CanExecute reads. It then loads all versions through a short-lived data context and
 * replaces Items with a new collection. AddCatalogue_Execute passes the chosen file names to
 * FusionCatalogueHelpers.LoadCatalogues, whose callback appends each reported catalogue to the
 * current Items under _listLock. The single add command is exposed both as a property and through
 * UserActionTab.
 */
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using Microsoft.Win32;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// Lists stored catalogue versions and adds new ones from files. Deletion is disabled by
    /// returning a null command.
    /// </summary>
    public class FusionCatalogueManagerViewModel : ObjectManagerViewModel<FusionCatalogueViewModel, SettingsManagerViewModel>, ISettingsView
    {
        public DelegateCommand AddCatalogueCommand { get; private set; }

        public string Group { get; } = GetTranslation.Fusion;
        public override DelegateCommand DeleteItemsCommand => null;

        public System.Uri Image => Icons.CatalogSmall;

        /// <summary>
        /// Serializes the Items.Add calls made from the LoadCatalogues callback.
        /// </summary>
        private readonly object _listLock = new object();

        public FusionCatalogueManagerViewModel(SettingsManagerViewModel parent, CommonUiServices commonServices)
           : base(parent, commonServices, true)
        {
            // Items exists from construction, so the add callback has a collection to append to
            // even before the first refresh.
            Items = new ObservableCollectionEx<FusionCatalogueViewModel>();
            AddCatalogueCommand = new DelegateCommand(AddCatalogue_Execute, AddCatalogue_CanExecute);

            _text = LanguageDictionary.Current.Translate("Loc.BriveMex.Common.Text.FusionCatalogues", "Text", "Fusion-luettelot");

            var actions = new UserAction(GetTranslation.AddCatalogue, Icons.Catalog, AddCatalogueCommand);
            UserActionTab = new UserActionTab(GetTranslation.Catalogues, new[]
            {
                new UserActionGroup(GetTranslation.Catalogues, new[]
                {
                    actions,
                }),
            });
        }

        private bool AddCatalogue_CanExecute(object obj)
        {
            // The rights flag is re-evaluated in OnRefresh through
            // App.CheckRightsForProgramFolder.
            return !App.NotEnoughUserRightsForProgramFolder;
        }

        private void AddCatalogue_Execute(object obj)
        {
            // Multiselect lets one pass load several files, and RestoreDirectory puts the working
            // directory back after the dialog closes.
            var dialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = LanguageDictionary.Current.Translate("Loc.ValvaRo.Plugins.FusionIntegration.TextFusionCatalogueFile", "Text", "Fusion catalogue files (*.cat)|*.cat|All files (*.*)|*.*"),
                RestoreDirectory = true,
            };
            // ShowDialog returns a nullable bool; if the dialog is cancelled or closed it returns
            // false, and nothing is loaded.
            if (dialog.ShowDialog() == true)
            {
                // Each catalogue the helper reports is appended under _listLock and gets no
                // parent.
                FusionCatalogueHelpers.LoadCatalogues(CommonServices, _log, dialog.FileNames, catalogue =>
                {
                    lock (_listLock)
                    {
                        Items.Add(new FusionCatalogueViewModel(null, CommonServices, catalogue));
                    }
                });
            }
        }

        protected override Task OnRefresh(bool minorRefresh)
        {
            App.CheckRightsForProgramFolder();
            using (var context = _dataContextFactory.GetContext())
            {
                // Items is replaced with a new collection below, so the explicit notification is
                // needed for bindings to pick up the new instance.
                Items.Clear();
                var list = new List<FusionCatalogueViewModel>();
                // ToList runs the query while the context is still open. Each row gets a null
                // parent, the same as rows added from files.
                foreach (var catalogue in context.GetQuery<FusionCatalogueVersion>().ToList())
                {
                    list.Add(new FusionCatalogueViewModel(null, CommonServices, catalogue));
                }
                Items = new ObservableCollectionEx<FusionCatalogueViewModel>(list);
                OnPropertyChanged("Items");
            }
            // All the work above is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}
