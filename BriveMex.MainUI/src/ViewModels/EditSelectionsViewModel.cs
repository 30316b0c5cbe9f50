/*
 * Drives a dialog that edits the style collections of one project. ViewModelFromEntity loads the
 * project and its collections, attaches their catalogues, and wraps each collection in an
 * EditSelectionPropertiesViewModel in Items. Add and clone put new collections into both
 * Entity.StyleCollections and Items; delete removes the item from Items and deletes or detaches
 * its entity through Context. Accept prunes, on a background task, each selected colour whose
 * colour link its selection value no longer offers, then reports true through DialogClosed; Cancel
 * reports false. Accept and clone both rely on LoadSelectedValue to fill a missing Value before
 * reading it.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.Utils.Misc;
using ZALRIRO.Common.Utils;
using ZALRIRO.Common.Utils.Extensions;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class EditSelectionsViewModel : EntityObjectManagerViewModel<EditSelectionPropertiesViewModel, Project>
    {
        #region Fields

        /// <summary>
        /// Filled on the first read of AllCatalogues and reused after that, so catalogues that
        /// change later in the context are not picked up.
        /// </summary>
        private List<FusionCatalogueVersion> _allCatalogues;
        private int _selectedIndex = 0;

        #endregion

        #region Commands

        public DelegateCommand AcceptCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public DelegateCommand AddSelectionCommand { get; private set; }

        public override DelegateCommand DeleteItemsCommand { get; }

        public DelegateCommand CloneSelectionCommand { get; private set; }

        #endregion

        #region Properties
        
        public List<FusionCatalogueVersion> AllCatalogues
        {
            get
            {
                if (_allCatalogues == null)
                {
                    // Only non-archived catalogues, with their selection types included, sorted by
                    // name and then by version.
                    _allCatalogues = Context.GetQuery<FusionCatalogueVersion>().Include(x => x.FusionSelectionTypes).Where(x => !x.IsArchived).OrderBy(x => x.Name).ThenBy(x => x.Version).ToList();
                }

                return _allCatalogues;
            }
        }

        public Action<bool> DialogClosed { get; set; }

        public IDataContext Context { get; }

        /// <summary>
        /// The setter also raises change notices for EnableModify and ValidSelectionSelected, so
        /// bindings on those re-read them whenever the index moves.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;

                OnPropertyChanged(nameof(SelectedIndex));
                OnPropertyChanged(nameof(EnableModify));
                OnPropertyChanged(nameof(ValidSelectionSelected));
            }
        }

        public bool EnableModify => true;

        public bool ValidSelectionSelected => true;

        #endregion

        #region ctor and initializers

        /// <summary>
        /// The commands are created before InitializeCommands runs because the UserAction objects
        /// built there take the command instances. Delete and Clone can run only while SelectedItem
        /// is set.
        /// </summary>
        public EditSelectionsViewModel(IDataContext context, CommonUiServices commonServices, int projectId)
            : base(commonServices, projectId, false)
        {
            Context = context;

            AcceptCommand = new DelegateCommand(AcceptCommand_Execute);
            CancelCommand = new DelegateCommand(CancelCommand_Execute);
            AddSelectionCommand = new DelegateCommand(AddSelectionCommand_Execute);
            DeleteItemsCommand = new DelegateCommand(DeleteSelectionCommand_Execute, StyleCollectionSelected);
            CloneSelectionCommand = new DelegateCommand(CloneSelectionCommand_Execute, StyleCollectionSelected);

            InitializeCommands();

            // Starts empty; ViewModelFromEntity fills it.
            Items = new ObservableCollectionEx<EditSelectionPropertiesViewModel>();

            IsAutoInvalidateEnabled = true;
        }

        /// <summary>
        /// Builds one tab holding one group with the new, remove and clone actions, and hands all
        /// five commands to SetCommands.
        /// </summary>
        private void InitializeCommands()
        {
            var addCommand = new UserAction(GetTranslation.New, Icons.AddNew, AddSelectionCommand);
            var deleteCommand = new UserAction(GetTranslation.Remove, Icons.Report, DeleteItemsCommand);
            var cloneCommand = new UserAction(GetTranslation.Clone, Icons.Clone, CloneSelectionCommand);

            UserActionTab = new UserActionTab(GetTranslation.Selections, new UserActionGroup(GetTranslation.Selections, addCommand, deleteCommand, cloneCommand));

            SetCommands(AcceptCommand, CancelCommand, AddSelectionCommand, DeleteItemsCommand, CloneSelectionCommand);
        }

        #endregion


        #region Command Methods

        /// <summary>
        /// Can-execute check shared by the delete and clone commands.
        /// </summary>
        private bool StyleCollectionSelected(object obj)
        {
            return SelectedItem != null;
        }

        /// <summary>
        /// Sets IsBusy and prunes the colours on the thread pool. The continuation clears IsBusy;
        /// on a fault it shows the innermost exception's message on the UI thread and leaves the
        /// dialog open, otherwise it invokes DialogClosed(true) on the dispatcher.
        /// </summary>
        private void AcceptCommand_Execute(object obj)
        {
            IsBusy = true;

            Task.Run(() =>
            {
                foreach (var vm in Items)
                {
                    foreach (var style in vm.Entity.Styles)
                    {
                        foreach (var selectedValue in style.SelectedSelectionValues)
                        {
                            LoadSelectedValue(selectedValue);

                            // A lazy sequence, so it is evaluated again on every Contains call in
                            // the loop below.
                            var availableColors = selectedValue.Value.ColorLinks.Select(x => x.ColorLinkId);

                            //remove unwanted selected colours
                            for (int i = selectedValue.SelectedColors.Count - 1; i >= 0; i--)
                            {
                                // Walking from the last index down lets Remove shrink the
                                // collection without skipping entries: with three colours,
                                // removing index 2 leaves indices 1 and 0 valid.
                                var sv = selectedValue.SelectedColors.ElementAt(i);

                                // A colour is dropped only when it has a colour link whose id the
                                // value no longer offers; entries with a null link are kept.
                                if (sv != null && sv.ColorLink?.Id != null && !availableColors.Contains(sv.ColorLink.Id))
                                {
                                    selectedValue.SelectedColors.Remove(sv);

                                    // A positive Id marks a row that is already stored, so it is
                                    // deleted; an unsaved one is only detached so that it is not
                                    // inserted.
                                    if (sv.Id > 0)
                                    {
                                        Context.Delete(sv);
                                    }
                                    else
                                    {
                                        Context.Detach(sv);
                                    }
                                }
                            }
                        }
                    }
                }
            }).ContinueWith(x =>
            {
                IsBusy = false;
                if (x.IsFaulted)
                {
                    var error = x.Exception.GetBaseException();
                    Application.Current.Dispatcher.Invoke(() => { MessageBox.Show(error.Message); });
                    return;
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DialogClosed?.Invoke(true);
                });
            });
        }

        /// <summary>
        /// Loads the value of a selected value whose Value is not loaded. The query result is not
        /// kept; callers then read selectedValue.Value, so this load relies on the tracked context
        /// filling that navigation, and the value's colours, for the value with this ValueId.
        /// </summary>
        internal void LoadSelectedValue(SelectedSelectionValue selectedValue)
        {
            // When Value is already set nothing is queried, so a value loaded earlier without its
            // colour links is not reloaded here.
            if (selectedValue.Value == null)
            {
                Context.GetQuery<SelectionValue>().Include(x => x.ColorLinks).ThenInclude(y => y.ColorSelectionValueColorLinks).ThenInclude(x => x.Color).Include(x => x.ColorLinks).ThenInclude(x => x.ColorLink).Include(x => x.Links).Where(x => x.Id == selectedValue.ValueId).Execute();
            }
        }

        private void CancelCommand_Execute(object obj)
        {
            DialogClosed?.Invoke(false);
        }

        /// <summary>
        /// Opens NewSelectionViewModel as a 400 by 400 modal dialog. Only a true result adds the
        /// new collection to the project and wraps it in Items.
        /// </summary>
        private void AddSelectionCommand_Execute(object obj)
        {
            var styleVM = new NewSelectionViewModel(this, CommonServices, Entity);
            var result = _dialogService.ShowModalDialog(styleVM, string.Empty, 400, 400);

            // The dialog result is a nullable bool; null counts as false.
            if (result ?? default)
            {
                Entity.StyleCollections.Add(styleVM.Entity);

                var selectionVM = new EditSelectionPropertiesViewModel(this, CommonServices, Context, styleVM.Entity);

                Items.Add(selectionVM);
            }
        }

        /// <summary>
        /// When Styles is not an array, each style is deleted through the item view model, designs
        /// that point at the collection are unlinked so none refers to it, and the collection is
        /// deleted. When it is an array, Styles is cleared and the entity is only detached. Either
        /// way the item leaves Items last, because SelectedItem is read until then.
        /// </summary>
        private void DeleteSelectionCommand_Execute(object obj)
        {
            if (SelectedItem.Entity.Styles is not Array)
            {
                // Loops over a snapshot, so the loop is not affected if DeleteStyle changes
                // SelectedItem.Items.
                foreach (var item in SelectedItem.Items.ToArray())
                {
                    SelectedItem.DeleteStyle(item);
                }

                foreach (var item in Context.GetQuery<Design>().Where(x => x.StyleCollectionId == SelectedItem.Entity.Id).ToList())
                {
                    item.StyleCollectionId = null;
                    item.StyleCollection = null;
                }

                Context.Delete(SelectedItem.Entity);
            }
            else
            {
                SelectedItem.Entity.Styles = null;
                Context.Detach(SelectedItem.Entity);
            }

            Items.Remove(SelectedItem);
        }

        /// <summary>
        /// Runs the clone on a background task with IsBusy set and shows any fault as a message
        /// box. The clone adds its own view model to Items, so the continuation does nothing on
        /// success.
        /// </summary>
        private void CloneSelectionCommand_Execute(object obj)
        {
            IsBusy = true;

            Task.Run(() =>
            {
                // SelectedItem is read when the task runs, not when the command fires.
                CloneStyleCollectionViewModel(SelectedItem);
            }).ContinueWith(x =>
            {
                IsBusy = false;
                if (x.IsFaulted)
                {
                    var error = x.Exception.GetBaseException();
                    Application.Current.Dispatcher.Invoke(() => { MessageBox.Show(error.Message); });
                }
            });
        }

        /// <summary>
        /// Cuts the shared references of the source collection (project, catalogue, value, colour,
        /// colour link), keeping each shared object once in a dictionary keyed by its id and
        /// writing that id into the foreign key. It then deep-clones the collection and puts the
        /// original's links back from the dictionaries. The copy gets zero ids throughout and links
        /// to the same shared objects, takes a unique name, and joins the project and Items.
        /// </summary>
        private void CloneStyleCollectionViewModel(StyleCollectionViewModel viewModel)
        {
            var cataloguesDict = new Dictionary<int, FusionCatalogueVersion>();
            var selectionValuesDict = new Dictionary<int, SelectionValue>();
            var colorDict = new Dictionary<int, Color>();
            var colorLinkDict = new Dictionary<int, ColorLink>();

            // Keeps the project graph out of the deep clone; it is restored right after cloning.
            viewModel.Entity.Project = null;

            foreach (var style in viewModel.Entity.Styles)
            {
                // Each catalogue is stored once per id, and its selection data is loaded if
                // missing before the link is cut.
                if (!cataloguesDict.ContainsKey(style.FusionCatalogueId))
                {
                    cataloguesDict.Add(style.FusionCatalogueId, style.FusionCatalogue);

                    if (style.FusionCatalogue.FusionSelectionTypes == null)
                    {
                        style.FusionCatalogue.LoadCatalogueData(Context);
                    }
                }

                style.FusionCatalogue = null;

                foreach (var selectedValue in style.SelectedSelectionValues)
                {
                    // Value must be present here because its Id is read on the next line.
                    LoadSelectedValue(selectedValue);

                    if (!selectionValuesDict.ContainsKey(selectedValue.Value.Id))
                    {
                        selectionValuesDict.Add(selectedValue.Value.Id, selectedValue.Value);
                    }

                    // The id goes into the foreign key before the link is nulled, so it survives
                    // the clone and serves as the key when the links are restored.
                    selectedValue.ValueId = selectedValue.Value.Id;
                    selectedValue.Value = null;

                    foreach (var selectedColor in selectedValue.SelectedColors)
                    {
                        if (!colorDict.ContainsKey(selectedColor.Color.Id))
                        {
                            colorDict.Add(selectedColor.Color.Id, selectedColor.Color);
                        }

                        selectedColor.ColorId = selectedColor.Color.Id;
                        selectedColor.Color = null;

                        if (!colorLinkDict.ContainsKey(selectedColor.ColorLink.Id))
                        {
                            colorLinkDict.Add(selectedColor.ColorLink.Id, selectedColor.ColorLink);
                        }

                        selectedColor.ColorLinkId = selectedColor.ColorLink.Id;
                        selectedColor.ColorLink = null;
                    }
                }
            }

            // The clone carries only ids for the cut references, so no shared catalogue, value or
            // colour is duplicated.
            var styleCollection = Serializer.DeepCloneObject(viewModel.Entity);

            viewModel.Entity.Project = Entity;

            // Restores the original's navigations from the dictionaries, leaving the source
            // collection as it was.
            foreach (var style in viewModel.Entity.Styles)
            {
                style.FusionCatalogue = cataloguesDict[style.FusionCatalogueId];

                foreach (var selectedValue in style.SelectedSelectionValues)
                {
                    selectedValue.Value = selectionValuesDict[selectedValue.ValueId];

                    foreach (var selectedColor in selectedValue.SelectedColors)
                    {
                        selectedColor.Color = colorDict[selectedColor.ColorId];
                        selectedColor.ColorLink = colorLinkDict[selectedColor.ColorLinkId];
                    }
                }
            }

            // Zero ids on the collection, each style, each selected value and each selected colour
            // mark the whole copy as new rows.
            styleCollection.Id = 0;
            styleCollection.Project = Entity;

            foreach (var style in styleCollection.Styles)
            {
                style.Id = 0;
                style.FusionCatalogue = cataloguesDict[style.FusionCatalogueId];

                foreach (var selectedValue in style.SelectedSelectionValues)
                {
                    selectedValue.Id = 0;
                    selectedValue.Value = selectionValuesDict[selectedValue.ValueId];
                    // Each selected value gets a fresh colour list and its Style set to the cloned
                    // style, so its back-reference points into the copy.
                    selectedValue.SelectedColors = new List<SelectedSelectionValueColor>(selectedValue.SelectedColors);
                    selectedValue.Style = style;

                    foreach (var selectedColor in selectedValue.SelectedColors)
                    {
                        selectedColor.Id = 0;
                        selectedColor.Color = colorDict[selectedColor.ColorId];
                        selectedColor.ColorLink = colorLinkDict[selectedColor.ColorLinkId];
                    }
                }

                style.SelectedSelectionValues = new List<SelectedSelectionValue>(style.SelectedSelectionValues);
            }

            // The name is made unique against the names of the items already listed.
            styleCollection.Name = styleCollection.Name.MakeUnique(Items.Select(x => x.Name).ToList());

            Entity.StyleCollections.Add(styleCollection);

            var editSelectionPropertiesVM = new EditSelectionPropertiesViewModel(this, CommonServices, Context, styleCollection);

            // Items is changed on the UI thread; BeginInvoke only queues the add, so the new item
            // appears after this method returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => Items.Add(editSelectionPropertiesVM)));
        }
        #endregion

        #region Entity and ViewModelFrom methods

        /// <summary>
        /// Loads the project by Id (Single throws when it is absent) and its style collections with
        /// styles, selected values and selected colours. The catalogues are fetched in one query
        /// and assigned to each style, then each collection is wrapped and added to Items on the UI
        /// thread. All work is synchronous, and a completed task is returned.
        /// </summary>
        protected override Task<Project> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            Project entity = Context.GetQuery<Project>().Single(x => x.Id == Id);

            entity.StyleCollections = Context.GetQuery<StyleCollection>().Include(x => x.Styles).ThenInclude(y => y.SelectedSelectionValues).ThenInclude(z => z.SelectedColors).Where(x => x.Project.Id == Id).ToList();

            // Distinct keeps a style that appears under more than one collection from being
            // handled twice.
            var styles = entity.StyleCollections.SelectMany(x => x.Styles).Distinct().ToList();

            var catalogueIDs = styles.Select(x => x.FusionCatalogueId).ToList();

            // A style whose catalogue id matches no catalogue makes the lookup on the next loop
            // throw KeyNotFoundException.
            var catalogues = Context.GetQuery<FusionCatalogueVersion>().Where(x => catalogueIDs.Contains(x.Id)).ToDictionary(x => x.Id, x => x);

            foreach (var style in styles)
            {
                style.FusionCatalogue = catalogues[style.FusionCatalogueId];
            }

            foreach (var sc in entity.StyleCollections)
            {
                var vm = new EditSelectionPropertiesViewModel(this, CommonServices, Context, sc);

                // Invoke blocks until the UI thread has added the item, so Items is complete when
                // the method returns.
                Application.Current.Dispatcher.Invoke(() => Items.Add(vm));
            }

            return Task.FromResult(entity);
        }
        #endregion
    }
}
