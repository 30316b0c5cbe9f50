/*
 * Builds and drives the apartments view of a project. ViewModelFromEntity loads the project's
 * houses and apartments and groups them by house, stair and floor through
 * GetHousesStairsAndFloors. It then publishes one row per floor as Items, which raises
 * DataChanged. MainGrid_SelectedCellsChanged turns grid cell selection into the contents of
 * GridViewModel, or widens the grid selection to apartment cells for stair and floor columns. The
 * add and delete commands read GridViewModel to find their targets, show a dialog or confirmation,
 * save through a fresh data context and refresh, which rebuilds Items.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.UI.Collections;
using Common.UITelerik;
using Common.UITelerik.Interfaces;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Tomers.WPF.Localization;
using Common.UI.Helpers;
using Common.UITelerik.Classes;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace BriveMex.MainUI.ViewModels;

public class ProjectApartmentsMainViewModel : EntityEditorViewModelBase<EntityBase, ProjectMainViewModel>, IMainAreaViewModel, BriveMex.MainUI.Interfaces.IUserActions
{
    /// <summary>
    /// Grid rows, one per floor of a stair of a house; the whole collection is replaced on each
    /// refresh through the Items setter.
    /// </summary>
    private ObservableCollectionEx<ProjectApartmentsRowViewModel> _items;
    /// <summary>
    /// Cached tab built lazily by ApartmentRibbonTab.
    /// </summary>
    private RadRibbonTab _apartmentRibbonTab;

    /// <summary>
    /// Raised by the Items setter with the new collection, also when it is set to null.
    /// </summary>
    public event System.EventHandler<Common.UI.Helpers.EventArgs<ObservableCollectionEx<ProjectApartmentsRowViewModel>>> DataChanged;

    public DelegateCommand AddApartmentCommand { get; private set; }
    public DelegateCommand DeleteApartmentCommand { get; private set; }
    public DelegateCommand AddHouseCommand { get; private set; }
    public DelegateCommand DeleteHouseCommand { get; private set; }
    public UserActionTab UserActionTab { get; }
    /// <summary>
    /// Holds the target of the current selection: null, an ApartmentEditorViewModel, a
    /// List&lt;ApartmentEditorViewModel&gt; or a HouseEditorViewModel. The delete commands branch
    /// on these runtime types, so any new kind stored here has to be handled there as well.
    /// </summary>
    public object GridViewModel { get; private set; }
    public ObservableCollectionEx<ProjectApartmentsRowViewModel> Items
    {
        get => _items;
        set
        {
            _items = value;
            OnPropertyChanged(nameof(Items));
            DataChanged?.Invoke(this, EventArgsFactory.Create(value));
        }
    }

    /// <summary>
    /// Yields the single editor itself, or each element of a collection, so a list of apartment
    /// editors gives one entry per apartment; every element must implement IViewModelBaseExtension
    /// or the cast throws.
    /// </summary>
    public IEnumerable<IViewModelBaseExtension> PropertyViewModels
    {
        get
        {
            // Checked before IEnumerable, so an editor that is also enumerable is yielded as one
            // item.
            if (GridViewModel is IViewModelBaseExtension extension)
            {
                yield return extension;
            }
            else if (GridViewModel is System.Collections.IEnumerable enumerable)
            {
                foreach (var item in enumerable)
                {
                    yield return (IViewModelBaseExtension)item;
                }
            }
        }
    }

    public IEnumerable<RadRibbonTab> RibbonTabs
    {
        get
        {
            // Reading RibbonTabs selects the apartment tab as a side effect, so the tab becomes
            // active whenever this view's tabs are requested.
            ApartmentRibbonTab.IsSelected = true;
            yield return ApartmentRibbonTab;
        }
    }

    private RadRibbonTab ApartmentRibbonTab
    {
        get
        {
            if (_apartmentRibbonTab == null)
            {
                // Built once from UserActionTab with this view model as context; later reads
                // return the same instance.
                _apartmentRibbonTab = UserActionTab.GetRibbonTab(this);
            }
            return _apartmentRibbonTab;
        }
    }

    public int ProjectId => ParentViewModel.ProjectId;

    /// <summary>
    /// GridViewModel starts null, so both delete commands start disabled, while the two add
    /// commands are always enabled.
    /// </summary>
    public ProjectApartmentsMainViewModel(ProjectMainViewModel parent, CommonUiServices services) 
        : base(parent, services, parent.ProjectId)
    {
        GridViewModel = null;
        AddApartmentCommand = new DelegateCommand((o) => AddApartment_Executed(o), (o) => AddApartmen_CanExecute(o));
        DeleteApartmentCommand = new DelegateCommand((o) => DeleteApartmentCommand_Execute(o), (o) => DeleteApartmentCommand_CanExecute(o));

        AddHouseCommand = new DelegateCommand((o) => AddHouse_Executed(o), (o) => AddHouseCommand_CanExecute(o));
        DeleteHouseCommand = new DelegateCommand((o) => DeleteHouseCommand_Execute(o), (o) => DeleteHouseCommand_CanExecute(o));

        // The house and apartment groups wrap the same command objects that are added to Commands
        // below, so ribbon buttons share their CanExecute state.
        var houseAddUserAction = new UserAction(GetTranslation.Add, Icons.AddNew, AddHouseCommand, new SentenceTranslation(GetTranslation.Add, GetTranslation.House));
        var houseRemoveUserAction = new UserAction(GetTranslation.Remove, Icons.Delete, DeleteHouseCommand, new SentenceTranslation(GetTranslation.Delete, GetTranslation.House));
        var houseGroup = new UserActionGroup(GetTranslation.House, houseAddUserAction, houseRemoveUserAction);

        var apartmentAddUserAction = new UserAction(GetTranslation.Add, Icons.AddNew, AddApartmentCommand, GetTranslation.AddApartments);
        var apartmentRemoveUserAction = new UserAction(GetTranslation.Remove, Icons.Delete, DeleteApartmentCommand, new SentenceTranslation(GetTranslation.Delete, GetTranslation.Apartment));
        var apartmentGroup = new UserActionGroup(GetTranslation.Apartment, apartmentAddUserAction, apartmentRemoveUserAction);

        UserActionTab = new UserActionTab(GetTranslation.Apartments, houseGroup, apartmentGroup);

        Commands.AddRange(new[] { AddApartmentCommand, DeleteApartmentCommand, AddHouseCommand, DeleteHouseCommand });

        SetParentAsBusy = true;
        IsAutoInvalidateEnabled = true;

    }

    /// <summary>
    /// Replaces the side-panel view model and refreshes it: a single editor is refreshed once, and
    /// each element of a collection is refreshed in order, each awaited before the next. Change
    /// notifications fire even when the value is unchanged.
    /// </summary>
    private async Task SetGridViewModel(object value)
    {
        if (GridViewModel != value)
        {
            GridViewModel = value;
            if (value != null)
            {
                if (value is IViewModelBaseExtension e)
                {
                    await e.Refresh(false, false, null, false, true);
                }
                // Not an else-if: a value that is both an extension and enumerable is refreshed
                // itself and then per element.
                if (value is System.Collections.IEnumerable enumerable)
                {
                    foreach (var item in enumerable)
                    {
                        await ((IViewModelBaseExtension)item).Refresh(false, false, null, false, true);
                    }
                }
            }
        }
        OnPropertyChanged(nameof(GridViewModel));
        OnPropertyChanged(nameof(PropertyViewModels));
    }

    /// <summary>
    /// Returns house id mapped to (house name, stair mapped to floor mapped to apartments). A
    /// skeleton is first built with houses by name, stairs sorted and floors ascending, inserted in
    /// that order, and then each apartment is appended to its floor list; ViewModelFromEntity
    /// enumerates the result to lay out rows.
    /// </summary>
    private Dictionary<int, (string, Dictionary<string, Dictionary<int, List<Apartment>>>)> GetHousesStairsAndFloors(IDataContext context, List<House> houses)
    {
        var results = new Dictionary<int, (string, Dictionary<string, Dictionary<int, List<Apartment>>>)>();
        var houseIdList = houses.Select(o => o.Id).ToList();
        // Apartments for all houses are loaded in one query and filtered in memory per house.
        var apartments = context.GetQuery<Apartment>().Where(o => houseIdList.Contains(o.HouseId)).ToList();
        // Apartments with a blank or whitespace stair are grouped under a localized "no stairs"
        // label, which becomes a real stair key; for example stairs "B", "" and "A" give the key
        // "A", the key "B" and the label, in default string sort order.
        var noStairs = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.NoStairs", "Text", "Ei rappua");
        Func<Apartment, string> stairOf = x => string.IsNullOrWhiteSpace(x.Stair) ? noStairs : x.Stair;

        foreach (var house in houses.OrderBy(x => x.Name))
        {
            results.Add(house.Id, (house.Name, new Dictionary<string, Dictionary<int, List<Apartment>>>()));
            var apartmentsInHouse = apartments.Where(x => x.HouseId == house.Id);

            // Distinct keys mean the stair Add never meets a duplicate; the ContainsKey check
            // gives the same guarantee for floors.
            foreach (var stair in apartmentsInHouse.Select(stairOf).Distinct().OrderBy(x => x))
            {
                results[house.Id].Item2.Add(stair, new Dictionary<int, List<Apartment>>());
                foreach (var floor in apartmentsInHouse.Where(x => stairOf(x) == stair).Select(x => x.Floor).Distinct().OrderBy(x => x))
                {
                    if (!results[house.Id].Item2[stair].ContainsKey(floor))
                    {
                        results[house.Id].Item2[stair].Add(floor, new List<Apartment>());
                    }
                }
            }
        }

        // Fill pass ordered by NumberInt, then Identifier, so each floor list keeps that order;
        // for example numbers 10, 2 and 1 on one floor become 1, 2, 10. Every house, stair and
        // floor key exists because the skeleton was built from the same apartments.
        foreach (var apartment in apartments.OrderBy(x => x.NumberInt).ThenBy(x => x.Identifier))
        {
            // Must resolve to the same key as stairOf above, or the dictionary lookup throws
            // KeyNotFoundException.
            var stair = string.IsNullOrWhiteSpace(apartment.Stair) ? LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.NoStairs", "Text", "Ei rappua") : apartment.Stair;
            results[apartment.HouseId].Item2[stair][apartment.Floor].Add(apartment);
        }

        return results;
    }


    /// <summary>
    /// When a single apartment editor is selected, its house is preselected in the dialog, found
    /// through the row whose ApartmentIds contain its id; otherwise -1 is passed. Refresh runs only
    /// on a true dialog result.
    /// </summary>
    private async void AddApartment_Executed(object parameter)
    {
        using var context = _dataContextFactory.GetContext();

        var houseIdToPreselect = -1;
        if (GridViewModel is ApartmentEditorViewModel appartment)
        {
            // First requires a row in Items that contains the selected apartment id.
            houseIdToPreselect = Items.First(x => x.ApartmentIds.Contains(appartment.Id)).HouseId;
        }

        var newApartment = new NewApartmentViewModel(this, CommonServices, ProjectId, houseIdToPreselect);
        bool? result = _dialogService.ShowModalDialog(newApartment, string.Empty);

        if (result.HasValue && result.Value)
        {
            await Refresh(false, false, null, false, true);
        }

    }
    private bool AddApartmen_CanExecute(object param)
    {
        return true;
    }

    /// <summary>
    /// Enabled only when the selection holds at least one saved apartment (Id greater than zero).
    /// </summary>
    private bool DeleteApartmentCommand_CanExecute(object obj)
    {
        if (GridViewModel == null)
            return false;

        if (GridViewModel is ApartmentEditorViewModel appartment)
        {
            return appartment.Id > 0;
        }
        else if (GridViewModel is List<ApartmentEditorViewModel> appartments)
        {
            return appartments.Any(x => x.Id > 0);
        }

        return false;
    }

    /// <summary>
    /// Collects the selected apartment ids, asks for confirmation, deletes them in a fresh context
    /// and then refreshes so the rows are rebuilt. From a list, editors with Id zero or less are
    /// skipped; a single editor's id is used as is.
    /// </summary>
    private async void DeleteApartmentCommand_Execute(object obj)
    {
        using var context = _dataContextFactory.GetContext();

        var confirmString = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.ConfirmApartmentDelete", "Text", "Haluatko varmasti poistaa asunnon?");
        var apartmentIds = new List<int>();
        if (GridViewModel is ApartmentEditorViewModel appartment)
        {
            apartmentIds.Add(appartment.Id);
        }
        else if (GridViewModel is List<ApartmentEditorViewModel> appartments)
        {
            apartmentIds.AddRange(appartments.Where(x => x.Id > 0).Select(x => x.Id));
        }

        // Switches to the plural prompt with the count filled in, for example "3" for three ids.
        if (apartmentIds.Count() > 1)
        {
            confirmString = string.Format(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.ConfirmApartmentsDelete", "Text", "Haluatko varmasti poistaa asunnot ({0} kpl)?"), apartmentIds.Count().ToString());
        }

        if (UIHelper.ConfirmDelete(_dialogService, confirmString))
        {
            // Each entity is loaded and marked deleted in the same context, then one SaveChanges
            // stores all deletions.
            foreach (var item in context.GetQuery<Apartment>().Where(x => apartmentIds.Contains(x.Id)).ToList())
            {
                context.Delete(item);
            }

            context.SaveChanges();
            await base.Refresh(false, false, null, false, true);
        }
    }

    /// <summary>
    /// Like the apartment check, but also enabled for a selected house editor; an apartment
    /// selection targets the house that contains it.
    /// </summary>
    private bool DeleteHouseCommand_CanExecute(object obj)
    {
        if (GridViewModel == null)
            return false;

        if (GridViewModel is ApartmentEditorViewModel appartment)
        {
            return appartment.Id > 0;
        }
        else if (GridViewModel is List<ApartmentEditorViewModel> appartments)
        {
            return appartments.Any(x => x.Id > 0);
        }
        else if (GridViewModel is HouseEditorViewModel)
        { 
            return true;
        }

        return false;
    }

    /// <summary>
    /// Maps the selection to house ids: the house of the row containing a single apartment, the
    /// house editor's own id, or for a list the house of every row containing any selected
    /// apartment. Those houses are deleted after confirmation, then the view refreshes.
    /// </summary>
    private async void DeleteHouseCommand_Execute(object obj)
    {
        using var context = _dataContextFactory.GetContext();

        var confirmString = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.ConfirmHouseDelete", "Text", "Haluatko varmasti poistaa talon?");
        var houseIds = new List<int>();
        if (GridViewModel is ApartmentEditorViewModel appartment)
        {
            houseIds.Add(Items.First(x=>x.ApartmentIds.Contains(appartment.Id)).HouseId);
        } 
        else if (GridViewModel is HouseEditorViewModel house)
        {
            houseIds.Add(house.Id);
        }
        else if (GridViewModel is List<ApartmentEditorViewModel> appartments)
        {
            var apartmentIds = appartments.Select(y => y.Id);
            // One id is added per matching row, so a house spanning several selected rows can
            // appear more than once; the Contains filter still loads and deletes each house once.
            houseIds.AddRange(Items.Where(x=>x.ApartmentIds.Any(y=>apartmentIds.Contains(y))).Select(X=>X.HouseId));
        }

        if (houseIds.Count() > 1)
        {
            confirmString = string.Format(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.ConfirmHousesDelete", "Text", "Haluatko varmasti poistaa talot?"), houseIds.Count().ToString());
        }

        if (UIHelper.ConfirmDelete( _dialogService, confirmString))
        {
            foreach(var house in context.GetQuery<House>().Where(x=>houseIds.Contains(x.Id)).ToList())
            {
                context.Delete(house);
            }

            context.SaveChanges();
            await base.Refresh(false, false, null, false, true);
        }
    }

    /// <summary>
    /// Opens the new-house dialog at 400 by 450 and refreshes only when it returns true.
    /// </summary>
    private async void AddHouse_Executed(object parameter)
    {
        using var context = _dataContextFactory.GetContext();

        var newHouse = new NewHouseViewModel(this, CommonServices, ProjectId);
        bool? result = _dialogService.ShowModalDialog(newHouse, string.Empty, 400, 450);

        if (result.GetValueOrDefault() == true && result.HasValue)
        {
            await base.Refresh(false, false, null, false, true);
        }
    }
    private bool AddHouseCommand_CanExecute(object param)
    {
        return true;
    }

    /// <summary>
    /// The project id comes from the MainViewModel ancestor rather than ParentViewModel. If no
    /// project row matches, Items is left as it was. The current Entity is returned unchanged.
    /// </summary>
    protected override Task<EntityBase> ViewModelFromEntity(IDataContext context, bool minorRefresh)
    {
        var projectId = GetParentOfType<MainViewModel>().ProjectId;
        var project = context.GetQuery<Project>().Include(x=>x.State).Where(o => o.Id == projectId).FirstOrDefault();
        var viewModels = new List<ProjectApartmentsRowViewModel>();

        if (project != null)
        {
            var houses = context.GetQuery<House>().Include(x => x.Apartments).Where(o => o.ProjectId == projectId).ToList();
            // Becomes each row's RowIndex, which the selection handler uses as the grid row of
            // cell regions, so it must follow the order rows are added to Items.
            var index = 0;
            foreach (var house in GetHousesStairsAndFloors(context, houses))
            {
                foreach (var stair in house.Value.Item2)
                {
                    foreach (var floor in stair.Value)
                    {
                        // Each floor becomes one row; the selection handler maps display column 3
                        // + i to ApartmentIds[i] of that row.
                        viewModels.Add(new ProjectApartmentsRowViewModel(house.Key, house.Value.Item1, stair.Key, floor.Key, floor.Value.ToList(), 0, index));
                        index++;
                    }
                }
            }

            // The previous collection is emptied before being replaced, so anything still holding
            // it sees no rows.
            Items?.Clear();
            // The setter, with its PropertyChanged and DataChanged notifications, runs through
            // Dispatcher.Invoke, which blocks until it completes.
            Application.Current.Dispatcher.Invoke(() => Items = new ObservableCollectionEx<ProjectApartmentsRowViewModel>(viewModels));
        }

        return Task.FromResult((EntityBase)Entity);
    }

    private enum TabOptions
    {
        ByFloor,
        ByStairs,
        InGrid
    }

    /// <summary>
    /// Display columns are read as 0 house, 1 stair, 2 floor and 3 onward apartments. A single cell
    /// opens an apartment or house editor, or widens the selection to the apartment cells of the
    /// stair or floor; several cells open apartment editors or widen the selection.
    /// </summary>
    public async void MainGrid_SelectedCellsChanged(object sender, GridViewSelectedCellsChangedEventArgs e)
    {
        var rgv = sender as RadGridView;
        var cells = rgv.SelectedCells;
        if (rgv != null && cells.Count() == 1)
        {
            var columnIndex = cells.ToList().First().Column.DisplayIndex;
            var row = (ProjectApartmentsRowViewModel)cells.ToList().First().Item;

            ApartmentEditorViewModel apartment = null;

            // For example column 5 on a row with three apartments opens ApartmentIds[2]; on a row
            // with two apartments the cell matches no branch below and the final else clears the
            // panel.
            if (columnIndex >= 3 && row.ApartmentIds.Count() > columnIndex - 3)
            {
                apartment = new ApartmentEditorViewModel(CommonServices, this, row.ApartmentIds[columnIndex - 3]);
                apartment.ShowByFloor = false;
                await SetGridViewModel(apartment);
                return;
            }
            else if(columnIndex == 0)
            {
                var house = new HouseEditorViewModel(CommonServices, this, row.HouseId);
                await SetGridViewModel(house);
            }
            else if (columnIndex == 1)
            {
                // Rows of the same house and stair, that is every floor of the stair.
                var apps = Items.Where(x => x.HouseId == row.HouseId && x.Stair == (string)row.Stair).ToList();
                var regions = new List<CellRegion>();                
                foreach (var app in apps)
                {
                    // Region from column 3 on that row, as wide as the row's apartment count and
                    // one row high.
                    var reg = new CellRegion(3, app.RowIndex, app.ApartmentIds.Count(), 1);
                    regions.Add(reg);
                }
                    
                // The grid selection is changed on the dispatcher, with the mode set to Multiple
                // around the calls and back to Extended afterwards.
                await Application.Current.Dispatcher.BeginInvoke((System.Action)delegate
                {
                    rgv.SelectionMode = SelectionMode.Multiple;
                    rgv.UnselectAll();
                    rgv.SelectCellRegion(regions);
                    rgv.SelectionMode = SelectionMode.Extended;
                });
            }
            else if (columnIndex == 2)
            {                             
                // The floor case replaces the selection with the row's apartment cells and leaves
                // the selection mode unchanged.
                await Application.Current.Dispatcher.BeginInvoke((System.Action)delegate
                {
                    rgv.UnselectAll();
                    var reg = new CellRegion(3, row.RowIndex, row.ApartmentIds.Count(), 1);
                    rgv.SelectCellRegion(reg);
                });
            }
            else 
            {
                await SetGridViewModel(null);
                return;
            }            
        }
        else if (rgv == null || cells.Count() < 1)
        {
            await SetGridViewModel(null);           
        }
        else
        {
            // Apartment cells are collected both as ids and as one-cell regions; any stair or
            // floor cell sets usedRowMode, so the widened regions replace the selection instead of
            // editors being opened.
            var apartmentIds = new ObservableCollectionEx<int>();
            var regions = new List<CellRegion>();
            bool usedRowMode = false;
            foreach (var cell in cells)
            {
                var columnIndex = cell.Column.DisplayIndex;
                var row = (ProjectApartmentsRowViewModel)cell.Item;

                if (columnIndex >= 3 && row.ApartmentIds.Count() > columnIndex - 3)
                {
                    apartmentIds.Add(row.ApartmentIds[columnIndex - 3]);
                    var reg = new CellRegion(columnIndex, row.RowIndex, 1, 1);
                    regions.Add(reg);
                }
                else
                {
                    if (columnIndex == 1)
                    {
                        var apps = Items.Where(x => x.HouseId == row.HouseId && x.Stair == (string)row.Stair).ToList();
                        foreach (var app in apps)
                        {
                            var reg = new CellRegion(3, app.RowIndex, app.ApartmentIds.Count(), 1);
                            regions.Add(reg);
                        }
                        usedRowMode = true;
                    }
                    else if (columnIndex == 2)
                    {
                        var reg = new CellRegion(3, row.RowIndex, row.ApartmentIds.Count(), 1);
                        regions.Add(reg);
                        usedRowMode = true;
                    }
                }
            }

            // Only pure apartment selections open editors: one id gives a single editor, several
            // give a List of editors, which both delete commands recognise.
            if (!usedRowMode && apartmentIds.Any() )
            {
                if (apartmentIds.Count() == 1)
                {
                    var apartment = new ApartmentEditorViewModel(CommonServices, this, apartmentIds.First());
                    apartment.ShowByFloor = false;
                    await SetGridViewModel(apartment);
                }
                else
                {
                    var apartments = new List<ApartmentEditorViewModel>();
                    foreach (var id in apartmentIds)
                    {
                        var apartment = new ApartmentEditorViewModel(CommonServices, this, id);
                        apartment.ShowByFloor = false;
                        apartments.Add(apartment);
                    }
                    await SetGridViewModel(apartments);
                }
            }
            else if(regions.Any())
            {
                // The region list also keeps any single apartment cells collected, so they stay
                // selected next to the widened rows.
                await Application.Current.Dispatcher.BeginInvoke((System.Action)delegate
                {
                    rgv.SelectionMode = SelectionMode.Multiple;
                    rgv.UnselectAll();
                    rgv.SelectCellRegion(regions);
                    rgv.SelectionMode = SelectionMode.Extended;
                });
            }
            else
            {                
                // A selection of only house cells or empty apartment cells clears the side panel.
                await SetGridViewModel(null);
            }
        }

    }

}
