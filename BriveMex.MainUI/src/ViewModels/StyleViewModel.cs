/*
 * Editor for one style, showing one SelectionTypeViewModel per selection type of the style's
 * catalogue. The selection types of each catalogue are read once and kept in a static cache keyed
 * by catalogue id, which all instances share. Expanding the style, or creating it when its
 * catalogue is already cached, starts a background Refresh without the busy indicator.
 * ViewModelFromEntity builds the editors on its first call only and returns the entity unchanged.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BriveMex.MainUI.ViewModels;

public class StyleViewModel : EntityEditorViewModelBase<Style, StyleCollectionViewModel>
{
    private ObservableCollectionEx<SelectionTypeViewModel> _selectedSelectionValues;
    public string Name => Entity.Name;
    private SelectionTypeViewModel _selectedItem;
    private bool _isExpanded;
    private IDataContext _context;
    private bool _allowEmpty;

    public FusionCatalogueVersion Catalogue => Entity.FusionCatalogue;
    public ObservableCollectionEx<SelectionTypeViewModel> SelectedSelectionValues { get => _selectedSelectionValues; set { _selectedSelectionValues = value; OnPropertyChanged("SelectedSelectionValues"); } }
    public SelectionTypeViewModel SelectedItem { get => _selectedItem; set { _selectedItem = value; OnPropertyChanged("SelectedItem"); } }
    /// <summary>
    /// Shared by all instances. Reads and writes take a lock on the dictionary itself.
    /// </summary>
    public static Dictionary<int, List<SelectionType>> CatalogueDictionary { get; } = new();
    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            _isExpanded = value;
            OnPropertyChanged("IsExpanded");
            // The parent's selection moves to this style on every change, including a collapse.
            ParentViewModel.SelectedItem = this;

            if (value)
            {
                Task.Run(async () => await Refresh(busyIndicator: false));
            }
        }
    }


    public StyleViewModel(StyleCollectionViewModel parent, CommonUiServices commonServices, IDataContext context, Style style, bool allowEmpty, bool? expanded = null) : base(parent, commonServices, style)
    {
        _context = context;
        _allowEmpty = allowEmpty;
        if (expanded.HasValue)
        {
            IsExpanded = expanded.Value;
        }

        // The constructor refreshes only when the catalogue is already cached. Otherwise the first
        // load waits until the style is expanded.
        if (CatalogueDictionary.ContainsKey(Entity.FusionCatalogueId))
        {
            Task.Run(async () => await Refresh(busyIndicator: false));
        }
    }

    /// <summary>
    /// Edits live directly on the entity, so it is returned as is.
    /// </summary>
    protected override Style EntityFromViewModel(IDataContext context) => Entity;

    protected override Task<Style> ViewModelFromEntity(IDataContext context, bool minorRefresh)
    {
        // Editors are built only while the collection is null. Later calls just return the entity.
        if (SelectedSelectionValues == null)
        {
            try
            {
                // The parent shows busy while the editors are built and is reset in finally, even
                // when loading throws.
                ParentViewModel.IsBusy = true;
                List<SelectionType> selectionTypes;
                lock (CatalogueDictionary)
                {
                    if (CatalogueDictionary.ContainsKey(Entity.FusionCatalogueId))
                    {
                        selectionTypes = CatalogueDictionary[Entity.FusionCatalogueId];
                    }
                    else
                    {
                        // Locks are taken in this order: the dictionary first, then the context.
                        // Queries made under the context lock do not overlap with other code that
                        // locks the same context.
                        lock (_context)
                        {
                            // The list is sorted in memory by SortSequence after loading. The
                            // cached list instance is then shared by every style of this
                            // catalogue.
                            selectionTypes = _context.GetQuery<SelectionType>().Where(x => Entity.FusionCatalogueId == x.FusionCatalogueId).ToList().OrderBy(x => x.SortSequence).ToList();
                            CatalogueDictionary.Add(Entity.FusionCatalogueId, selectionTypes);
                        }
                    }
                }

                var editors = new ObservableCollectionEx<SelectionTypeViewModel>();
                foreach (var type in selectionTypes)
                {
                    // Each type gets its own editor, built on the shared context, with the
                    // allowEmpty flag passed at construction.
                    editors.Add(new SelectionTypeViewModel(this, CommonServices, _context, Entity, type, _allowEmpty));
                }

                SelectedSelectionValues = editors;
            }
            catch
            {
                throw;
            }
            finally
            {
                ParentViewModel.IsBusy = false;
            }
        }

        // Completes synchronously, since all work above runs on the calling thread.
        return Task.FromResult(Entity);
    }
}
