/*
 * Manages the list of delivery batches for the current project: it loads one batch view model per
 * batch, exposes their selection to the parent view, and provides the ribbon commands that create,
 * inspect, delete and reassign batches. The constructor builds the commands and the ribbon tab,
 * and OnRefresh rebuilds Items from the database. Selection changes are pushed to the parent so it
 * can show either one batch or the mass editor. Apartment management and deletion each open their
 * own data context and save through it.
 */
using System.ComponentModel;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using Tomers.WPF.Localization;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.FusionSalesService;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RibbonView;
using static BriveMex.MainUI.Helpers.Icons;

namespace BriveMex.MainUI.ViewModels;

public class DeliveryBatchManagerViewModel : ObjectManagerViewModel<DeliveryBatchViewModel, DeliveryMainViewModel>, IMainAreaViewModel
{
    public const string FuturaPlanType = "FuturaPlan";
    public DelegateCommand DeliveryBatchControlCommand { get; }
    public DelegateCommand AddDeliveryBatchCommand { get; }
    public DelegateCommand ShowBatchContentCommand { get; }
    public override DelegateCommand DeleteItemsCommand { get; }
    public DelegateCommand ManageApartmentsCommand { get; }

    public DeliveryBatchMassViewModel MassViewModel { get; }

    /// <summary>
    /// Yields the mass editor when several batches are selected, the single selected batch when
    /// exactly one is, and nothing when the selection is empty.
    /// </summary>
    public IEnumerable<IViewModelBaseExtension> PropertyViewModels
    {
        get
        {
            if (SelectedItems.Count > 1)
            {
                yield return MassViewModel;
            }
            else if (SelectedItems.Count == 1)
            {
                yield return SelectedItems[0];
            }
        }
    }

    /// <summary>
    /// These unit and apartment lists are rebuilt from Items or SelectedItems on every read, so
    /// each access returns a fresh list.
    /// </summary>
    public List<Unit> AllUnits => Items.SelectMany(x => x.AllUnits).ToList();
    public List<UnitsWithQuantity> AllUnitsWithQuantity => Items.SelectMany(x => x.UnitsWithQuantity).ToList();
    public List<Unit> SelectedUnits =>  SelectedItems.SelectMany(x => x.AllUnits).ToList();
    public IEnumerable<RadRibbonTab> RibbonTabs
    {
        get
        {
            yield return DeliveryBatchesRibbonTab;
        }
    }

    private RadRibbonTab _deliveryBatchesRibbonTab;
    /// <summary>
    /// Built once on first access from the UserActionTab set up in the constructor, then reused.
    /// </summary>
    public RadRibbonTab DeliveryBatchesRibbonTab => _deliveryBatchesRibbonTab ??= UserActionTab.GetRibbonTab(this);

    public List<ApartmentDesign> AllApartments => Items.SelectMany(x => x.Apartments).ToList();

    public int ProjectId => ParentViewModel.ProjectId;

    /// <summary>
    /// Creates a view model for every batch of the project and refreshes each one, then replaces
    /// Items in one step. CustomColumns is raised afterwards because it can depend on the new
    /// items.
    /// </summary>
    protected override Task OnRefresh(bool minorRefresh)
    {
        using (var ctx = _dataContextFactory.GetContext())
        {
            List<DeliveryBatchViewModel> managerViewModels = [];
            var batches = ctx.GetQuery<DeliveryBatch>().Where(x => x.ProjectId == ProjectId).ToList();

            var dbIds = batches.ConvertAll(x => x.Id);
            var cases = ctx.GetQuery<ApartmentDesign>().Where(x => dbIds.Contains(x.DeliveryBatchId ?? 0)).ToList();

            var apartmentIds = cases.Select(x => x.ApartmentId).Distinct().ToList();
            var designIds = cases.Select(x => x.DesignId).Distinct().ToList();

            var apartments = ctx.GetQuery<Apartment>().Where(x => apartmentIds.Contains(x.Id)).ToList();
            var houseIds = apartments.Select(x => x.HouseId).Distinct().ToList();
            var houses = ctx.GetQuery<House>().Where(x => houseIds.Contains(x.Id)).ToList();
            var designs = ctx.GetQuery<Design>().Where(x => designIds.Contains(x.Id)).ToList();

            foreach (var deliveryBatch in batches)
            {
                var app = new DeliveryBatchViewModel(this, CommonServices, deliveryBatch);
                managerViewModels.Add(app);
                app.Refresh(true, true);
            }
            // The replaced batches stop polling their state, so their timers no longer keep them alive.
            foreach (var oldItem in Items ?? [])
                oldItem.SetRefreshTimer(TimeSpan.MaxValue);
            Items = new ObservableCollectionEx<DeliveryBatchViewModel>(managerViewModels);
            OnPropertyChanged(nameof(CustomColumns));
        }
        return Task.CompletedTask;
    }
    /// <summary>
    /// Tells the parent to re-read PropertyViewModels and SelectedUnits, and has the grandparent
    /// invalidate its commands on the UI dispatcher. It then reloads the single selected batch
    /// before the base handling runs.
    /// </summary>
    public override async void OnSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        ParentViewModel.OnPropertyChanged(nameof(PropertyViewModels));
        ParentViewModel.OnPropertyChanged(nameof(SelectedUnits));
        await Application.Current.Dispatcher.BeginInvoke(() => { ParentViewModel.ParentViewModel.InvalidateCommands(); });
        if (SelectedItem != null)
        {
            await SelectedItem.Refresh(true);
        }
        base.OnSelectedItemsCollectionChanged(e);
    }
    public bool OneDeliveryBatchSelected(object parameter) => SelectedItems.Count == 1;


    public bool DeliveryBatchesSelected(object parameter) => SelectedItems.Count > 0;
    /// <summary>
    /// SetParentAsBusy is set first, before anything else in the constructor runs. Command order
    /// here has no effect on the ribbon, whose layout comes from the UserActionTab groups below.
    /// </summary>
    public DeliveryBatchManagerViewModel(DeliveryMainViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, true)
    {
        SetParentAsBusy = true;
        MassViewModel = new DeliveryBatchMassViewModel(this, commonServices);
        DeliveryBatchControlCommand = new DelegateCommand(DeliveryBatchControlCommand_Execute);
        AddDeliveryBatchCommand = new DelegateCommand(AddDeliveryBatchCommand_Execute);
        // Showing content and managing apartments need exactly one selected batch, and deleting
        // needs at least one. Batch creation and adding have no can-execute check.
        ShowBatchContentCommand = new DelegateCommand(ShowBatchContentCommand_Execute, OneDeliveryBatchSelected);
        DeleteItemsCommand = new DelegateCommand(DeleteDeliveryBatchCommand_Execute, DeliveryBatchesSelected);
        ManageApartmentsCommand = new DelegateCommand(ManageApartmentsCommand_Execute, OneDeliveryBatchSelected);

        var deliveryBatchControlAction = new UserAction(GetTranslation.BatchesCreation, NewPaper, DeliveryBatchControlCommand);
        var newDeliveryBatchAction = new UserAction(GetTranslation.Add, AddNew, AddDeliveryBatchCommand);
        var showBatchContentAction = new UserAction(GetTranslation.ShowBatchContent, Edit, ShowBatchContentCommand);
        var deleteDeliveryBatchAction = new UserAction(GetTranslation.Delete, Delete, DeleteItemsCommand);
        var manageDeliveryBatchApartments = new UserAction(GetTranslation.Apartments, SelectHouse, ManageApartmentsCommand);

        // The two service transfer commands are built with this context, which is disposed when
        // the constructor returns.
        using var ctx = commonServices.DataContextFactory.GetContext();
        var transferPreOrderToFusionSalesServiceCommand = new TransferPreOrderToFusionSalesServiceCommand(ctx, this);
        var transferToFusionSalesServiceCommand = new TransferToFusionSalesServiceCommand(ctx, this);

        // Three ribbon groups: batch control (create, add, show content, delete), apartments, and
        // production, which holds the two service transfer actions.
        UserActionTab = new UserActionTab(
        GetTranslation.DeliveryBatches,
        new UserActionGroup(
            GetTranslation.DeliveryBatchControl,
            deliveryBatchControlAction,
            newDeliveryBatchAction,
            showBatchContentAction,
            deleteDeliveryBatchAction),
        new UserActionGroup(
            GetTranslation.Apartments,
            manageDeliveryBatchApartments),
            new UserActionGroup(
            GetTranslation.Production,
            transferPreOrderToFusionSalesServiceCommand.UserAction,
            transferToFusionSalesServiceCommand.UserAction));

        // Every command is registered in Commands, including both transfer commands. With
        // IsAutoInvalidateEnabled set, their can-execute state is re-evaluated automatically.
        Commands.AddRange(
        [
            DeliveryBatchControlCommand,
            AddDeliveryBatchCommand,
            ShowBatchContentCommand,
            DeleteItemsCommand,
            ManageApartmentsCommand,
            transferPreOrderToFusionSalesServiceCommand.Command,
            transferToFusionSalesServiceCommand.Command,
        ]);
        IsAutoInvalidateEnabled = true;
        PropertyChanged += DeliveryBatchManagerViewModel_PropertyChanged;
    }
    /// <summary>
    /// Passes SelectedUnits and AllUnits change notifications on to the parent, which exposes the
    /// same property names.
    /// </summary>
    private void DeliveryBatchManagerViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SelectedUnits))
        {
            ParentViewModel.OnPropertyChanged(nameof(SelectedUnits));
        }
        if (e.PropertyName == nameof(AllUnits))
        {
            ParentViewModel.OnPropertyChanged(nameof(AllUnits));
        }
    }

    /// <summary>
    /// Opens the apartment assignment dialog for the one selected batch; the command's can-execute
    /// check guarantees SelectedItem is set.
    /// </summary>
    private void ManageApartmentsCommand_Execute(object? obj)
    {
        using var ctx = _dataContextFactory.GetContext();

        var projectId = GetParentOfType<MainViewModel>().ProjectId;
        var batchId = SelectedItem.Id;

        // Only active orders of this project whose stage matches the selected batch's order stage
        // count, so only their designs are offered for the batch.
        var validOrderIds = ctx.GetQuery<Order>()
            .Where(x => x.ProjectId == projectId && x.Stage == SelectedItem.OrderStage && x.IsActive)
            .ToList().Select(x=>x.Id).ToList();

        var validDesignIds = ctx.GetQuery<Design>()
            .Where(x => validOrderIds.Contains(x.OrderId))
            .ToList().Select(x => x.Id).ToList();

        var apartmentDesigns  = ctx.GetQuery<ApartmentDesign>()
             .Where(x=>validDesignIds.Contains(x.DesignId))
            .Include(x => x.Apartment.House).ToList()
            .OrderBy(x => x.Apartment.House.Name)
                .ThenBy(x => x.Apartment.NumberInt).ToList();

        var apartmentIds = apartmentDesigns.Select(x => x.ApartmentId).Distinct().ToList();
        var apartments = ctx.GetQuery<Apartment>().Where(x => apartmentIds.Contains(x.Id)).ToList();

        var houseIds = apartments.Select(x => x.HouseId).Distinct().ToList();
        var houses = ctx.GetQuery<House>().Where(x => houseIds.Contains(x.Id)).ToList();


        // The batch is loaded together with its apartment designs, their designs and orders, and
        // their apartments and houses, so the dialog can show all of them. It stays tracked by
        // ctx, which lets SaveChanges below persist the dialog's edits.
        var deliveryBatch = ctx.GetQuery<DeliveryBatch>()
            .Include(x => x.ApartmentDesigns)
                .ThenInclude(x => x.Design)
                    .ThenInclude(x => x.Order)
            .Include(x => x.ApartmentDesigns)
                .ThenInclude(x => x.Apartment)
                    .ThenInclude(x => x.House)
            .FirstOrDefault(x => x.Id == batchId);

        var vm = new DeliveryBatchApartmentsManagerViewModel(this, CommonServices, deliveryBatch);
        // Rows are grouped by house, stair and floor for the selected batch.
        vm.Items = new ObservableCollectionEx<ProjectApartmentsRowViewModel>(GetProjectApartments(houses, deliveryBatch.Id));
        // Title example: a batch whose StartTimeYearWeekDay is shown as 2412 and whose
        // DateTimeFrom is on the 18th gives "(2412 - 18.3.2024)", with the date text depending on
        // the current culture.
        var title = $"({deliveryBatch.StartTimeYearWeekDay} - {deliveryBatch.DateTimeFrom.ToShortDateString()})";

        // Changes are saved only when the dialog is accepted. In that case the selected view
        // model's apartment list is replaced with the batch's saved apartment designs.
        if (_dialogService.ShowModalDialog(vm, title) == true)
        {
            ctx.SaveChanges();
            SelectedItem.Apartments.Clear();
            SelectedItem.Apartments = new ObservableCollectionEx<ApartmentDesign>(deliveryBatch.ApartmentDesigns);
        }

        // Pricing is refreshed whether or not the dialog was accepted. A NullReferenceException
        // thrown by the refresh is caught and ignored.
        try
        {
            PriceRowProvider.RefreshPricing();
        }
        catch (NullReferenceException)
        {
        }
    }

    /// <summary>
    /// Opens the bulk batch creation dialog. When it is accepted, the whole list is reloaded
    /// because several batches may have been created.
    /// </summary>
    public async void DeliveryBatchControlCommand_Execute(object? parameter)
    {
        var vm = new CreateDeliveryBatchesViewModel(this, CommonServices);
        if (_dialogService.ShowModalDialog(vm) == true)
        {
            await Refresh(true).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Adds a single batch: when the dialog is accepted, only a view model for the new entity is
    /// appended, with no reload from the database.
    /// </summary>
    public void AddDeliveryBatchCommand_Execute(object? parameter)
    {
        var vm = new CreateDeliveryBatchViewModel(this, CommonServices);
        if (_dialogService.ShowModalDialog(vm) == true)
        {
            Items.Add(new DeliveryBatchViewModel(this, CommonServices, vm.Entity));
        }
    }
    /// <summary>
    /// Loads the selected batch with the same related data as the apartment dialog and shows its
    /// content. Changes are saved when the dialog closes, whatever its result.
    /// </summary>
    private void ShowBatchContentCommand_Execute(object? obj)
    {
        using (var ctx = _dataContextFactory.GetContext())
        {
            var deliveryBatch = ctx.GetQuery<DeliveryBatch>()
                .Include(x => x.ApartmentDesigns)
                    .ThenInclude(x => x.Design)
                        .ThenInclude(x => x.Order)
                    .Include(x => x.ApartmentDesigns)
                        .ThenInclude(x => x.Apartment)
                            .ThenInclude(x => x.House)
                .FirstOrDefault(x => x.Id == SelectedItem.Id);

            var vm = new ShowBatchContentViewModel(this, CommonServices, deliveryBatch);
            _dialogService.ShowModalDialog(vm);
            ctx.SaveChanges();
        }
    }

    /// <summary>
    /// The confirmation text depends on how many batches are selected. For example, with 3
    /// selected, the count 3 is placed into the plural format; with one, the singular text is used.
    /// </summary>
    public void DeleteDeliveryBatchCommand_Execute(object? parameter)
    {
        var msg = SelectedItems.Count > 1
            ? string.Format((string)GetTranslation.GetDefault("Haluatko varmasti poistaa valitut {0} toimituserää?", "ConfirmDeleteDeliveryBatchesFormat"), SelectedItems.Count)
            : (string)GetTranslation.GetDefault("Haluatko varmasti poistaa valitun toimituserän?", "ConfirmDeleteDeliveryBatch");

        if (_dialogService.ConfirmDelete(msg))
        {
            using var ctx = _dataContextFactory.GetContext();
            // Works on a copy of SelectedItems because removing a batch from Items can change the
            // selection while it is being enumerated. Each removed batch has its refresh timer
            // stopped.
            foreach (var i in SelectedItems.ToList())
            {
                Items.Remove(i);
                i.SetRefreshTimer(TimeSpan.MaxValue);
                foreach (var apartmentDesign in i.Apartments)
                {
                    ApartmentDesign a = new();
                    a.CopyDatabaseFieldsFrom(apartmentDesign, false);
                    ctx.Attach(a);
                    apartmentDesign.DeliveryBatchId = null;
                }

                // The deletion goes through a new entity holding the view model entity's database
                // fields, attached to this context. It is removed with every other selected batch
                // in the single SaveChanges after the loop.
                DeliveryBatch d = new();
                d.CopyDatabaseFieldsFrom(i.Entity, false);
                ctx.Attach(d);
                ctx.Delete(d);
            }
            ctx.SaveChanges();
        }
    }

    /// <summary>
    /// Builds one row per house, stair and floor combination. Houses are visited by name, and
    /// stairs and floors in the order they first appear among the house's apartments.
    /// </summary>
    internal static IEnumerable<ProjectApartmentsRowViewModel> GetProjectApartments(List<House> houses, int batchId)
    {
        List<ProjectApartmentsRowViewModel> projectApartments = [];
        foreach (var house in houses.OrderBy(x => x.Name))
        {
            foreach (var stairwell in house.Apartments.Select(x => x.Stair).Distinct())
            {

                foreach (var floor in house.Apartments.Where(apartment => apartment.Stair == stairwell).Select(apartment => apartment.Floor).Distinct())
                {
                    var apartments = house.Apartments.Where(apartment => apartment.Stair == stairwell && apartment.Floor == floor).ToList();
                    // A blank or whitespace stair is shown with the translated no-stairs text. The
                    // last argument is the row's creation index: a house with floors 1 and 2 on
                    // one stair and floor 1 on another gets rows 0, 1 and 2.
                    projectApartments.Add(new ProjectApartmentsRowViewModel(
                        house.Id,
                        house.Name,
                        string.IsNullOrWhiteSpace(stairwell) ? LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.NoStairs", "Text", "Ei rappua") : stairwell,
                        floor,
                        apartments, batchId, projectApartments.Count
                        ));
                }
            }
        }
        // The rows are re-sorted by house name, stair and floor. Creation indexes can therefore
        // appear out of order, and the result is enumerated lazily.
        return projectApartments
            .OrderBy(vm => vm.HouseName)
            .ThenBy(vm => vm.Stair)
            .ThenBy(vm => vm.Floor);
    }
}
