/*
 * Builds the style editor for a project. It gathers the fusion catalogues used by styles of the
 * given designs and shows one EditStylesPropertiesViewModel per catalogue, each seeded with an
 * empty placeholder style. ViewModelFromEntity loads those catalogues and the project's saved
 * style collections; the catalogue list must be loaded before InitializeCatalogues or
 * SelectedStyleCollection can run. Choosing a saved collection through UseStyleCollectionCommand
 * copies its styles into the matching catalogue items. Accepting prunes selected colours that no
 * longer match their selection value on a background task, then reports the outcome through
 * DialogClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.DataModel.Interfaces;
using Common.Licensing;
using Common.UI.Collections;
using Common.UI.Helpers;
using Common.Utils;
using Common.UITelerik.Dialogs;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;
using Style = BriveMex.DataModel.Entities.Style;

namespace BriveMex.MainUI.ViewModels
{
    public class EditStylesViewModel : EntityEditorViewModelBase<Project>
    {
        private Common.DataModel.Interfaces.IDataContext _context;

        private ObservableCollectionEx<EditStylesPropertiesViewModel> _items;
        private EditStylesPropertiesViewModel _selectedItem;
        private int _selectedIndex;

        /// <summary>
        /// Designs whose linked styles decide which catalogues get an editor item; read only in
        /// ViewModelFromEntity.
        /// </summary>
        private List<int> _designIds;

        /// <summary>
        /// Choices offered by the collection selector dialog, one per saved style collection of the
        /// project, displayed by name.
        /// </summary>
        private List<KeyValueViewModel<StyleCollection, int>> _styleCollections;
        /// <summary>
        /// Catalogues referenced by styles of the designs, filled in ViewModelFromEntity;
        /// InitializeCatalogues iterates it, so it must be set before that method or the Id &lt;= 0
        /// branch of SelectedStyleCollection runs.
        /// </summary>
        private List<FusionCatalogueVersion> _allCataloguesForDesigns;

        public List<KeyValueViewModel<StyleCollection, int>> StyleCollections
        {
            get
            {
                return _styleCollections;
            }
            set
            {
                _styleCollections = value;
                OnPropertyChanged(nameof(StyleCollections));
            }
        }

        public Action<bool> DialogClosed { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand UseStyleCollectionCommand { get; private set; }

        public IDataContext Context => _context;
        public ObservableCollectionEx<EditStylesPropertiesViewModel> Items => _items;

        public EditStylesPropertiesViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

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
            }
        }

        /// <summary>
        /// Write-only: it applies a choice rather than storing it. A null value is ignored. A saved
        /// collection (Id &gt; 0) replaces, per catalogue item, both the entity's styles and the
        /// shown StyleViewModels with that collection's styles for the same catalogue. Any other Id
        /// resets all items to fresh placeholders.
        /// </summary>
        public KeyValueViewModel<StyleCollection, int> SelectedStyleCollection
        {
            set
            {
                if(value != null)
                {
                    var parent = value.Key;
                    if (parent.Id > 0)
                    {
                        foreach (var item in _items)
                        {
                            var catalogueId = item.FusionCatalogueId;
                            var styles = parent.Styles.Where(x => x.FusionCatalogueId == catalogueId).ToList();
                            // Items are cleared only when matches exist: a collection with styles
                            // for catalogues 3 and 5 leaves the item for catalogue 7 unchanged.
                            if (styles.Count > 0)
                            {
                                item.Items.Clear();
                                item.Entity.Styles.Clear();
                                foreach (var style in styles)
                                {
                                    item.Entity.Styles.Add(style);
                                    item.Items.Add(new StyleViewModel(item, CommonServices, _context, style, true));
                                }
                            }
                        }
                    }
                    else
                    {
                        InitializeCatalogues();
                    }
                }
            }
        }

        /// <summary>
        /// projectId goes to the base as the entity Id that ViewModelFromEntity uses to find the
        /// project; no parent view model is passed.
        /// </summary>
        public EditStylesViewModel(Common.DataModel.Interfaces.IDataContext context, CommonUiServices commonServices, int projectId, List<int> designIds)
          : base(null, commonServices, projectId)
        {
            _context = context;
            _designIds = designIds;

            this.AcceptCommand = new DelegateCommand(AcceptCommand_Execute);
            this.CancelCommand = new DelegateCommand(CancelCommand_Execute);
            this.UseStyleCollectionCommand = new DelegateCommand(UseStyleCollectionCommand_Execute);

            _items = new ObservableCollectionEx<EditStylesPropertiesViewModel>();
            // Forwards collection changes as a change of Items, so bindings to the property itself
            // refresh too.
            _items.CollectionChanged += (x, y) => { this.OnPropertyChanged("Items"); };

            IsAutoInvalidateEnabled = true;
            Commands.AddRange(new[] { this.AcceptCommand, this.CancelCommand });
        }

        protected override Task<Project> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            // The lock serializes queries on the shared context with other code that locks the
            // same object.
            lock (_context)
            {
                var designs = _context.GetQuery<Design>().Where(x => _designIds.Contains(x.Id)).ToList();
                // Styles are found through their units, so a style counts when any of its units
                // belongs to one of the designs; selection values and colours are loaded eagerly
                // for later editing.
                var styles = _context.GetQuery<Style>().Include(x => x.SelectedSelectionValues).ThenInclude(y => y.SelectedColors).Where(x => x.Units.Any(y => _designIds.Contains(y.DesignId))).ToList();
                var catalogueIds = styles.Select(x => x.FusionCatalogueId).Distinct().ToList();
                _allCataloguesForDesigns = _context.GetQuery<FusionCatalogueVersion>().Where(x => catalogueIds.Contains(x.Id)).ToList();
                // Rebuilds the editor items now that the catalogue list is known.
                InitializeCatalogues();

                var project = _context.GetQuery<Project>().Single(x => x.Id == this.Id);
                project.StyleCollections = _context.GetQuery<StyleCollection>().Include(x => x.Styles).ThenInclude(y => y.SelectedSelectionValues).ThenInclude(z => z.SelectedColors).Where(x => x.Project.Id == this.Id).ToList();
                // Distinct drops a style listed under several collections, so it is patched once
                // below.
                var parentStyles = project.StyleCollections.SelectMany(x => x.Styles).Distinct().ToList();

                var catalogueIDs = parentStyles.Select(x => x.FusionCatalogueId).ToList();
                // Lookup by catalogue id; the indexer below throws if a style points to a
                // catalogue that this query did not return.
                var catalogues = _context.GetQuery<FusionCatalogueVersion>().Where(x => catalogueIDs.Contains(x.Id)).ToDictionary(x => x.Id, x => x);
                foreach (var style in parentStyles)
                {
                    style.FusionCatalogue = catalogues[style.FusionCatalogueId];
                }

                this.StyleCollections = new List<KeyValueViewModel<StyleCollection, int>>();
                Func<StyleCollection, int, string> display = (x, y) => { return x.Name; };
                foreach (var parentSelection in project.StyleCollections)
                {
                    // The collection Id is the key value, and the display delegate shows its Name.
                    var selectionVM = new KeyValueViewModel<StyleCollection, int>(this, CommonServices, parentSelection, parentSelection.Id, display);
                    this.StyleCollections.Add(selectionVM);
                }
                // All work is synchronous; the result is wrapped in a completed task.
                return Task.FromResult(project);
            }
        }

        /// <summary>
        /// Replaces every item with one per catalogue. Each holds a new StyleCollection named after
        /// the catalogue, containing a single empty Style bound to that catalogue.
        /// </summary>
        private void InitializeCatalogues()
        {
            // Changes to the bound collection are marshalled to the UI thread, so the method can
            // be called from any thread.
            Application.Current.Dispatcher.Invoke(() => { _items.Clear(); });
            foreach (var catalogue in _allCataloguesForDesigns)
            {
                StyleCollection parent = new StyleCollection();
                parent.Styles = new List<Style>();
                Style style = new Style();
                style.FusionCatalogue = catalogue;
                style.FusionCatalogueId = catalogue.Id;
                style.SelectedSelectionValues = new List<SelectedSelectionValue>();
                parent.Styles.Add(style);
                parent.Name = catalogue.Name;

                var editSelectionPropertiesVM = new EditStylesPropertiesViewModel(this, CommonServices, _context, parent);
                Application.Current.Dispatcher.Invoke(() => { _items.Add(editSelectionPropertiesVM); });
            }
        }

        /// <summary>
        /// Sets IsBusy and does the pruning off the UI thread; the continuation clears IsBusy
        /// whether or not the task failed.
        /// </summary>
        private void AcceptCommand_Execute(object obj)
        {
            IsBusy = true;
            Task.Run(() =>
            {
                foreach (var item in _items)
                {
                    foreach (var style in item.Entity.Styles)
                    {
                        foreach (var selectedSelectionValue in style.SelectedSelectionValues)
                        {
                            // A null Value triggers loading the catalogue data, which is expected
                            // to fill it before ColorLinks is read on the next line.
                            if (selectedSelectionValue.Value == null)
                            {
                                style.FusionCatalogue.LoadCatalogueData(_context);
                            }
                            // Colour link ids still allowed by the selection value; any selected
                            // colour outside this set is removed.
                            var selectedColors = selectedSelectionValue.Value.ColorLinks.Select(x => x.ColorLinkId);
                            // Walks backwards, so removing an element does not shift the ones not
                            // yet visited.
                            for (int i = selectedSelectionValue.SelectedColors.Count - 1; i >= 0; i--)
                            {
                                var color = selectedSelectionValue.SelectedColors.ElementAt(i);
                                if (!selectedColors.Contains(color.ColorLink.Id))
                                {
                                    selectedSelectionValue.SelectedColors.Remove(color);
                                    // A colour with a positive Id already exists in storage and is
                                    // deleted; an unsaved one is only detached from the context.
                                    if (color.Id > 0)
                                    {
                                        _context.Delete(color);
                                    }
                                    else
                                    {
                                        _context.Detach(color);
                                    }
                                }
                            }
                        }
                    }
                }
            }).ContinueWith(x =>
            {
                // This continuation runs once the background task ends. If the task succeeded,
                // the dialog is closed as accepted on the UI thread.
                IsBusy = false;
                if (x.IsFaulted)
                {
                    // GetBaseException unwraps the AggregateException to show the innermost
                    // message.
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

        private void CancelCommand_Execute(object obj)
        {
            // Reports the dialog as cancelled; nothing in the context is reverted here.
            DialogClosed?.Invoke(false);
        }

        private void UseStyleCollectionCommand_Execute(object obj)
        {
            // The selector lists StyleCollections by each item's Text; the header is looked up by
            // localisation key with a fixed fallback text.
            var dlg = new ObjectSelectorComboBox<KeyValueViewModel<StyleCollection, int>>(Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.UseStyleCollection", "Header", "Käytä valikoimaa"), StyleCollections, nameof(KeyValueViewModel<StyleCollection, int>.Text));
            var result = _dialogService.ShowModalDialog(dlg.ViewModel);
            if (result == true)
            {
                // Only a confirmed choice is applied, through the SelectedStyleCollection setter.
                SelectedStyleCollection = dlg.SelectedObject;
            }
        }
    }
}
