/*
 * Keeps the list of design view models for one order and the ribbon commands that add, clone,
 * copy, delete, edit, import and export them. Designs are loaded from the database and either
 * rebuilt or refreshed in place. ROM import and style updates go through RomFileHelper, which
 * starts an external Fusion process. Three FusionPipe listeners then deliver data, unit and
 * progress messages back to this class. Progress messages walk the _updatedViews queue under
 * _progressDialogLock, importing each design's Fusion results in turn. The last message refreshes
 * pricing and stops the pipes, so the queue, counter and progress fields must be set up before the
 * progress pipe starts listening.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common.DataModel;
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.FusionUtils;
using Common.FusionUtils.Scripts;
using Common.FusionUtils.Serialized;
using Common.UI;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Dialogs;
using Common.UITelerik.Interfaces;
using Common.Utils;
using Common.Utils.Misc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RibbonView;
using Tomers.WPF.Localization;
using Common.Utils.Extensions;
using Control = System.Windows.Controls.Control;

namespace BriveMex.MainUI.ViewModels
{
  public class DesignManagerViewModel : ObjectManagerViewModel<DesignViewModel, OrderMainViewModel>
  {
    #region Private Fields

    /// <summary>
    /// Used as an async lock through WaitAsync, so FusionProgressCallback and FusionClosed never
    /// touch _fusionProgress, the queue or the pipes at the same time.
    /// </summary>
    private readonly LockOptions _progressDialogLock = new LockOptions(1,1);
    /// <summary>
    /// Counts progress messages handled in the current run; FusionProgressCallback compares it with
    /// the reported CurrentCount to discard queued designs that were skipped.
    /// </summary>
    private int _progressCount;
    /// <summary>
    /// The three pipes are created for each import or update run and stopped by the final progress
    /// message, by FusionClosed, or when RomFileHelper.UpdateRomFiles reports failure.
    /// </summary>
    private FusionPipe<ProgressInfoCom> _fusionProgressPipe;
    private FusionPipe<FusionDataObject> _fusionDataPipe;
    private FusionPipe<FusionUnitsCom> _fusionUnitPipe;
    /// <summary>
    /// Sub-progress for the running Fusion job; it is null when no run is active, which is how
    /// FusionClosed knows whether cleanup is still needed.
    /// </summary>
    private ProgressData _fusionProgress;
    /// <summary>
    /// Designs still waiting for their Fusion results, in the order they are expected; _updateView
    /// holds the one taken most recently, which is imported when the next progress message arrives.
    /// </summary>
    private Queue<DesignViewModel> _updatedViews;
    private DesignViewModel _updateView;
    private OrderDesignsMassViewModel _massViewModel;
    private RadRibbonTab _designRibbonTab;
    private bool _isApartmentsColumnVisible;
    #endregion

    #region Public Properties

    public DelegateCommand AddDesignCommand { get; }
    public DelegateCommand CloneDesignCommand { get; }
    public DelegateCommand CopyToAnotherOrderCommand { get; }
    public override DelegateCommand DeleteItemsCommand { get; }
    public DelegateCommand UpdateRomFilesCommand { get; }
    public DelegateCommand EditDesignCommand { get; }
    public DelegateCommand ImportRomCommand { get; }
    public DelegateCommand ExportRomCommand { get; }
    public DelegateCommand ManageDesignApartmentsCommand { get; }
    public DelegateCommand DropFileCommand { get; }
    public bool OpenDesignBusyCleared { get; internal set; }
    public Process Process { get; internal set; }

    /// <summary>
    /// Built from UserActionTab on first access and cached afterwards.
    /// </summary>
    public RadRibbonTab DesignRibbonTab => _designRibbonTab ??= UserActionTab.GetRibbonTab(this);

    /// <summary>
    /// Flattens the units of every design into a new list on each read, so changing the returned
    /// list does not change any design.
    /// </summary>
    public List<Unit> AllUnits => Items.SelectMany(x => x.Units).ToList();

    public List<UnitsWithQuantity> AllUnitsWithQuantity => Items.SelectMany(x => x.UnitsWithQuantity).ToList();

    /// <summary>
    /// The getter collects units from the selected designs. Assigning any value, including the null
    /// that RefreshSelection assigns, only sets the parent's SelectedUnits to null; the value
    /// itself is not stored.
    /// </summary>
    public new List<Unit> SelectedUnits
    {
      get => SelectedItems.SelectMany(x => x.Units).ToList();
      set
      {
        ParentViewModel.SelectedUnits = null;
      }
    }

    public OrderDesignsMassViewModel MassViewModel
    {
      get => _massViewModel;
      set
      {
        _massViewModel = value;
        OnPropertyChanged(nameof(MassViewModel));
      }
    }

    #endregion

    #region private Properties

    public bool IsApartmentsColumnVisible
    {
      get => _isApartmentsColumnVisible;
      set
      {
        _isApartmentsColumnVisible = value;
        OnPropertyChanged(nameof(IsApartmentsColumnVisible));
      }
    }
    /// <summary>
    /// Counts apartments over all designs after Distinct, so an equal apartment linked to two
    /// designs is counted once.
    /// </summary>
    public int ApartmentCount => Items.SelectMany(x => x.Apartments).Distinct().Count();

    public int ProjectId => ParentViewModel.ProjectId;
    public int OrderId => ParentViewModel.OrderId;
    #endregion

    #region constructors

    /// <summary>
    /// Commands that act on a selection get DesignsSelected or SingleDesignSelected as their
    /// CanExecute check. The UserAction entries below wrap those same command instances for the
    /// ribbon.
    /// </summary>
    public DesignManagerViewModel(OrderMainViewModel parent, CommonUiServices commonServices) : base(parent, commonServices)
    {
      SetParentAsBusy = true;
      IsApartmentsColumnVisible = commonServices.LicenseService.IsFeatureEnabled(Features.ProjectVersion);

      Items = new ObservableCollectionEx<DesignViewModel>();
      MassViewModel = new OrderDesignsMassViewModel(this, commonServices);
      AddDesignCommand = new DelegateCommand(AddDesign_Executed);
      CloneDesignCommand = new DelegateCommand(CloneDesign_Executed, DesignsSelected);
      CopyToAnotherOrderCommand = new DelegateCommand(CopyToAnotherOrder_Executed, DesignsSelected);
      DeleteItemsCommand = new DelegateCommand(DeleteDesigns_Executed, DesignsSelected);
      UpdateRomFilesCommand = new DelegateCommand(UpdateRomFiles_Executed, DesignsSelected);
      EditDesignCommand = new DelegateCommand(EditDesign_Executed, SingleDesignSelected);
      ImportRomCommand = new DelegateCommand(ImportRom_Execute);
      ExportRomCommand = new DelegateCommand(ExportRom_Execute, ExportRom_CanExecute);
      ManageDesignApartmentsCommand = new DelegateCommand(ManageDesignApartments_Execute, SingleDesignSelected);
      DropFileCommand = new DelegateCommand(DropFileCommand_Execute);
      var addAction = new UserAction(GetTranslation.New, Icons.AddNew, AddDesignCommand);
      var cloneAction = new UserAction(GetTranslation.Clone, Icons.Clone, CloneDesignCommand);
      var cloneToAnotherOrderAction = new UserAction(GetTranslation.CopyToAnotherOrder, Icons.NewPaper, CopyToAnotherOrderCommand);
      var deleteAction = new UserAction(GetTranslation.Remove, Icons.Delete, DeleteItemsCommand);
      var editDesignAction = new UserAction(GetTranslation.EditDesign, Icons.Edit, EditDesignCommand);
      var editRomsAction = new UserAction(GetTranslation.EditSelections, Icons.Catalog, UpdateRomFilesCommand);
      var importRomAction = new UserAction(GetTranslation.ImportRomFile, Icons.SetRom, ImportRomCommand);
      var exportRomAction = new UserAction(GetTranslation.ExportRomFile, Icons.GetRom, ExportRomCommand);
      var manageApartmentsAction = new UserAction(GetTranslation.Select, Icons.SelectHouse, ManageDesignApartmentsCommand);

      // The ribbon tab has three groups: design lifecycle, design content (edit, selections, ROM
      // import and export), and apartments.
      UserActionTab = new UserActionTab(GetTranslation.Designs,
        new UserActionGroup(GetTranslation.Designs, new UserAction[]
        {
          addAction,
          cloneAction,
          cloneToAnotherOrderAction,
          deleteAction,
        }),
        new UserActionGroup(GetTranslation.Content, new UserAction[]
        {
          editDesignAction,
          editRomsAction,
          importRomAction,
          exportRomAction
        }),
        new UserActionGroup(GetTranslation.Apartments, new UserAction[]
        {
          manageApartmentsAction
        }));

      // All ten commands are registered with the base class, including DropFileCommand, which has
      // no ribbon entry.
      SetCommands(
                  AddDesignCommand,
                  CloneDesignCommand,
                  CopyToAnotherOrderCommand,
                  DeleteItemsCommand,
                  UpdateRomFilesCommand,
                  EditDesignCommand,
                  ImportRomCommand,
                  ExportRomCommand,
                  ManageDesignApartmentsCommand,
                  DropFileCommand);

      IsAutoInvalidateEnabled = true;
    }

    ~DesignManagerViewModel()
    {
    }

    #endregion

    #region override methods

    /// <summary>
    /// Always passes true to LoadDesigns, so every refresh from the base class is a minor one,
    /// whatever minorRefresh holds.
    /// </summary>
    protected override async Task OnRefresh(bool minorRefresh)
    {
      await LoadDesigns(true);
    }

    #endregion

    #region public methods

    /// <summary>
    /// Copies the design in the database, then builds and refreshes a view model for the copy. The
    /// copy joins Items only when it belongs to this order. Items.Add goes through the dispatcher
    /// because the earlier await may resume off the UI thread.
    /// </summary>
    public async Task CloneDesignVm(DesignViewModel designVm, int newOrderId = 0, bool copySchedule = false)
    {
      Design newDesign =
          Design.CloneToDatabase(_dataContextFactory, designVm.Id, newOrderId, copySchedule);
      DesignViewModel newDesignVM = null;

      if (newDesign != null)
      {
        newDesignVM = new DesignViewModel(this, CommonServices, newDesign.Id);
        await newDesignVM.Refresh(false);
        
        if (newDesign.OrderId == ParentViewModel.Entity.Id)
        {
          await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                              {
                                                Items.Add(newDesignVM);
                                              }));
        }
      }
    }

    /// <summary>
    /// Chooses between rebuilding Items and refreshing the rows already there. Example: Items holds
    /// 3 and the database holds 4, so the rows are rebuilt. With 3 in both, the newest database
    /// CreatedDate is compared with the newest loaded ModifiedDate, and a later database date also
    /// forces a rebuild.
    /// </summary>
    public async Task LoadDesigns(bool minorRefresh = false)
    {
      int designCountFromDataBase;
      // Stays at DateTime.MinValue unless the counts match, so in that case the count comparison
      // alone decides.
      DateTime latestDesignUpdateFromDatabase = default;
      using (IDataContext dataContext = _dataContextFactory.GetContext())
      {
        var designsQuery = dataContext.GetQuery<Design>().Where(x => x.OrderId == OrderId);
        designCountFromDataBase = designsQuery.Count();
        if (designCountFromDataBase > 0 && Items.Count == designCountFromDataBase)
        {
          latestDesignUpdateFromDatabase = designsQuery.Max(x => x.CreatedDate);
        }
      }

      // Items.Max would throw on an empty collection, so an empty list yields the default date
      // instead.
      DateTime latestModifiedFromCaliber = Items.Count <= 0 ? default : Items.Max(x => x.Entity.ModifiedDate);

      if (Items.Count != designCountFromDataBase || latestModifiedFromCaliber < latestDesignUpdateFromDatabase)
      {
        // The new rows are collected into a separate collection and swapped in with one
        // assignment, so the bound view sees a single replacement instead of many adds.
        ObservableCollectionEx<DesignViewModel> rows = new ObservableCollectionEx<DesignViewModel>();
        int[] designIds;
        using (IDataContext context = _dataContextFactory.GetContext())
        {
          designIds = context.GetQuery<Design>().Where(o => o.OrderId == OrderId).Select(x => x.Id).ToArray();

          foreach (var designId in designIds)
          {
            var deVM = new DesignViewModel(this, CommonServices, designId);
            // Rows are refreshed one after another, each awaited before the next view model is
            // created.
            await deVM.Refresh(true, minorRefresh);
            rows.Add(deVM);
          }
        }

        // The rebuilt rows are new instances, so the selection is carried over by design id; ids
        // that no longer exist fall out of the selection.
        int[] selectedItemIds = SelectedItems.Select(x => x.Id).ToArray();
        Items = rows;
        SelectedItems = new ObservableCollectionEx<DesignViewModel>(Items.Where(x => selectedItemIds.Contains(x.Id)));
      }
      else
      {
        // Same count and no newer date: the existing view models are refreshed in place and the
        // selection is left untouched.
        foreach (DesignViewModel row in Items)
        {
          await row.Refresh(true, minorRefresh);
        }
      }
    }

    /// <summary>
    /// Commands are invalidated synchronously on the UI thread. The parent's cached selection data
    /// is then cleared on the thread pool without waiting.
    /// </summary>
    public override void OnSelectedItemsCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      Application.Current.Dispatcher.Invoke(() =>
      {
        GetParentOfType<MainViewModel>().InvalidateCommands();
      });
               
      Task.Run(RefreshSelection);
    }

    /// <summary>
    /// Setting these to null clears the parent's values that depend on the selection; SelectedUnits
    /// forwards its null to the parent as described on the property.
    /// </summary>
    private void RefreshSelection()
    {
      SelectedUnits = null;
      ParentViewModel.SelectedDesigns = null;
      ParentViewModel.PropertyViewModels = null;
    }

    /// <summary>
    /// Creates a design and returns its view model, or null when the dialog is cancelled or the new
    /// row cannot be found. An interactive call shows NewDesignViewModel as a modal dialog. For
    /// imports, Create_Executed is called directly and the result is taken as true. useLock is
    /// passed on to Refresh and OpenInFusion.
    /// </summary>
    public async Task<DesignViewModel> AddNewDesign(IDataContext context, string name = null, byte[] data = null,
      bool openInFusion = false, bool importedDesign = false, bool useLock = true)
    {
      DesignViewModel newVm = null;
      int designId = -1;
      NewDesignViewModel vm = new NewDesignViewModel(this, CommonServices, name, data);
      bool? result;
      if (!importedDesign)
      {
        result = _dialogService.ShowModalDialog(vm);
      }
      else
      {
        vm.Create_Executed(null);
        result = true;
      }

      if (result.HasValue && result.Value)
      {
        designId = vm.Id;
        // Reads the id back from the database; FirstOrDefault on an int gives 0 when no row has
        // designId, and the method then returns null.
        int newDesignId = context.GetQuery<Design>()
                                  .Where(o => o.Id == designId)
                                  .Select(x => x.Id)
                                  .FirstOrDefault();

        if (newDesignId != 0)
        {
          ParentViewModel.IsBusy = true;
          newVm = new DesignViewModel(this, CommonServices, newDesignId);
          Action cs = () => Items.Add(newVm);
          // Interactive calls run on the UI thread, so the design is added and made the only
          // selection at once. Imports run on Parallel.ForEach workers, so the add is queued to
          // the dispatcher and the design is refreshed here.
          if (!importedDesign)
          {
            cs();
            SelectedItems.Clear();
            SelectedItems.Add(newVm);
          }
          else
          {
            Application.Current.Dispatcher.BeginInvoke(cs);
            await newVm.Refresh(false, useLock: useLock);
          }


          if (openInFusion)
          {
            await newVm.OpenInFusion(useLock, true);
          }

          ParentViewModel.IsBusy = false;
        }
      }

      return newVm;
    }

    /// <summary>
    /// Finds the design with the message's DesignId by linear search and passes it the units;
    /// messages for designs not in Items are ignored.
    /// </summary>
    private async Task UpdateDesignCallback(FusionUnitsCom units)
    {
      DesignViewModel selectedDesign = null;
      foreach (DesignViewModel design in Items)
      {
        if (design.Id == units.DesignId)
        {
          selectedDesign = design;
          break;
        }
      }

      selectedDesign?.FusionUnitCallback(units);
      await Task.CompletedTask;
    }

    /// <summary>
    /// Only the AllSelectionsSent status is acted on: the wait cursor is cleared on the UI thread,
    /// busy is reset, and OpenDesignBusyCleared tells EditDesign_Executed that this cleanup has
    /// already run.
    /// </summary>
    public async Task FusionDataCallback(FusionDataObject data)
    {
      if (data.Status == FusionStatus.AllSelectionsSent)
      {
        Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
        IsBusy = false;
        OpenDesignBusyCleared = true;
      }

      await Task.CompletedTask;
    }

    /// <summary>
    /// Each message advances _fusionProgress and moves one step through the _updatedViews queue.
    /// Example with queue A, B, C: message 0 takes A, message 1 imports A and takes B, message 2
    /// imports B and takes C, and the finished message imports C. _progressCount ends at 4.
    /// </summary>
    public async Task FusionProgressCallback(object progressInfo)
    {
      using (await _progressDialogLock.WaitAsync())
      {
        // A null message is skipped, but it still holds the lock until the using block ends.
        ProgressInfoCom progress = (ProgressInfoCom)progressInfo;

        if (progress != null)
        {
          string infoText = $"Progress: {progress.CurrentCount}/{progress.TotalCount}";
          _log.Information(infoText);
          if (!progress.IsFinished)
          {
            _fusionProgress.Max = progress.TotalCount;
            // Adds only the difference between the reported count and the current value; for
            // example, Current 2 with CurrentCount 5 adds 3.
            _fusionProgress.AddProgress(progress.CurrentCount - _fusionProgress.Current, progress.Title);
            // When the reported count is ahead of the messages handled, one queued design is
            // discarded per missing step, so the design taken next matches Fusion's count.
            while (progress.CurrentCount > _progressCount)
            {
              _updatedViews.Dequeue();
              _progressCount++;
            }

            if (_updateView != null)
            {
              // InvokeAsync<Task> returns an operation that wraps the lambda's task. The first
              // await yields that task and the second waits for the import itself, so the import
              // finishes before the lock is released.
              await await Application.Current.Dispatcher.InvokeAsync<Task>((Func<Task>)(async () =>
              {
                await UpdateDesignViewModel(_updateView);
                _updateView = null;
              }));
            }

            _updateView = _updatedViews.Dequeue();

          }
          else
          {
            // Final message: the last pending design is imported on the UI thread, pricing is
            // refreshed, and the progress is finished and cleared before the three pipes stop,
            // which tells FusionClosed that nothing remains to clean up.
            _fusionProgress.Max = progress.TotalCount;
            _fusionProgress.AddProgress(progress.CurrentCount - _fusionProgress.Current, progress.Title);
            await await Application.Current.Dispatcher.InvokeAsync<Task>((Func<Task>)(async () =>
            {
              if (_updateView != null)
              {
                await UpdateDesignViewModel(_updateView);
                _updateView = null;
              }

              await GetParentOfType<MainViewModel>().RefreshPricing(false);
              _fusionProgress?.Finish();
              _fusionProgress = null;
              _fusionDataPipe.StopListening();
              _fusionProgressPipe.StopListening();
              _fusionUnitPipe.StopListening();
            }));
          }
          _progressCount++;
        }
      }
    }

    /// <summary>
    /// Stores the temporary ROM file from Fusion on the design through a fresh context, then
    /// imports the Fusion data into the view model.
    /// </summary>
    private async Task UpdateDesignViewModel(DesignViewModel selectedDesign)
    {
      using (IDataContext context = _dataContextFactory.GetContext())
      {
        selectedDesign.UpdateRomFile(context, selectedDesign.RomFileTempPath);
        ImportFromFusion ipf = new ImportFromFusion(selectedDesign);
        await ipf.ImportFusionData(true);
      }
    }


    /// <summary>
    /// Handles the end of the Fusion process. If the final progress message already ran,
    /// _fusionProgress is null and nothing is done. Otherwise the progress is finished and any
    /// pipes that exist are stopped, which is why each stop uses the null-conditional operator.
    /// </summary>
    private async void FusionClosed(object sender, EventArgs args)
    {
      using (await _progressDialogLock.WaitAsync())
      {
        if (_fusionProgress != null)
        {
          _fusionProgress.Finish();
          _fusionProgress = null;
          _fusionDataPipe?.StopListening();
          _fusionProgressPipe?.StopListening();
          _fusionUnitPipe?.StopListening();
        }
      }
    }

    public void ImportRomFiles(string[] files)
    {
      FusionScriptBase.DeleteAllScriptFiles();
      // Two steps per file: the first half of Max covers one unit per imported file, the second
      // half is the Fusion sub-progress. Three files give Max 6, three for imports and three for
      // Fusion.
      var progress = new ProgressData(files.Length * 2); //Both Importing from fusion and opening fusion
      var vm = new ProgressDialogViewModel(true, progress);
      vm.UpdateProgress(0);
      // The import runs on the thread pool while the modal progress dialog below blocks the
      // calling thread. Any exception is logged, the data and unit pipes are stopped, the progress
      // is finished and the error is shown on the UI thread.
      Task.Run(() =>
      {
        try
        {
          ImportRomFiles(files, progress);
        }
        catch (Exception ex)
        {
          _log.Error(ex);
          _fusionDataPipe?.StopListening();
          _fusionUnitPipe?.StopListening();
          progress.Finish();
          Application.Current.Dispatcher.BeginInvoke(new Action(() => _dialogService.ShowErrorDialog(ex)));
        }
      });
      // The title is singular for one file and plural otherwise.
      var importTitle = files.Length == 1 ? GetTranslation.ImportingRomFile : GetTranslation.ImportingRomFiles;
      _dialogService.ShowModalDialog(vm, $"{(string)importTitle}...", 700, 230);
    }

    private void ImportRomFiles(string[] fileNames, ProgressData progress)
    {
      // Files are imported in parallel, one per processor at most. The ConcurrentBag is needed
      // because workers add to it at the same time, and its enumeration order is not the file
      // order.
      ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount };
      var newDesigns = new ConcurrentBag<DesignViewModel>();
      Parallel.ForEach(fileNames, options, fileName =>
      {
        DesignViewModel design = ImportRomFile(fileName, progress).Result;
        if (design != null)
        {
          newDesigns.Add(design);
        }
      });

      // The data and unit pipes are started before RomFileHelper.UpdateRomFiles, which reports the
      // started Process through the callback and calls FusionClosed when it ends.
      _fusionDataPipe = FusionHelper.StartListeningData(FusionDataCallback, _log);
      _fusionUnitPipe = FusionHelper.StartListeningUnits(UpdateDesignCallback, _log);

      RomFileHelper romFileHelper = new RomFileHelper(_dataContextFactory, _dialogService);
      // .Result blocks this worker thread until the helper finishes.
      bool success = romFileHelper.UpdateRomFiles(newDesigns, FusionClosed, true, process => { Process = process; }).Result;
      if (success)
      {
        // Only designs that received a temporary ROM path are queued for Fusion results. Their
        // units and latest Fusion data are reset so the callbacks fill them from empty.
        _updatedViews = new Queue<DesignViewModel>(newDesigns.Where(x => !string.IsNullOrEmpty(x.RomFileTempPath)));
        _updateView = null;
        foreach (DesignViewModel design in _updatedViews)
        {
          design.Units = new ObservableCollectionEx<Unit>();
          design.LatestDataFromFusion = new Dictionary<string, FusionData>();
        }

        _progressCount = 0;

        // Takes the second half of the progress for Fusion. The progress pipe is started only
        // after the queue, counter and sub-progress exist, because FusionProgressCallback reads
        // all three.
        _fusionProgress = progress.StartSubProgress(progress.Max / 2, 1, $"{GetTranslation.OpeningFusion}...");
        _fusionProgressPipe = FusionHelper.StartListeningProgress(FusionProgressCallback, _log);
        progress.StatusText = $"{GetTranslation.ReadingRomFilesData}...";
      }
      else
      {
        // On failure the progress pipe was never started, so only the data and unit pipes are
        // stopped and the whole progress is finished.
        _fusionDataPipe.StopListening();
        _fusionUnitPipe.StopListening();
        progress.Finish();
      }
    }
    #endregion

    #region private methods

    /// <summary>
    /// CanExecute check for commands that need exactly one selected design.
    /// </summary>
    public bool SingleDesignSelected(object parameter)
    {
      return SelectedItemsCount == 1;
    }

    /// <summary>
    /// CanExecute check for commands that need at least one selected design.
    /// </summary>
    public bool DesignsSelected(object parameter)
    {
      return SelectedItemsCount > 0;
    }

    #endregion

    #region command implementation
    
    /// <summary>
    /// The context stays open across the await and is disposed after the design is added. Errors
    /// are logged and shown instead of leaving the async void handler.
    /// </summary>
    private async void AddDesign_Executed(object parameter)
    {
      using (var context = _dataContextFactory.GetContext())
      {
        try
        {
          await this.AddNewDesign(context);
        }
        catch (Exception ex)
        {
          _log.Error(ex);
          _dialogService.ShowErrorDialog(ex);
        }
      }
    }

    /// <summary>
    /// Clones are made one at a time, each awaited before the next starts.
    /// </summary>
    private async void CloneDesign_Executed(object parameter)
    {
      foreach (DesignViewModel designVm in SelectedItems)
      {
        await this.CloneDesignVm(designVm);
      }
    }

    /// <summary>
    /// Offers the active orders of the same project, except the current one, sorted by Stage and
    /// then Id. Each selected design is cloned into the chosen order; because that order differs,
    /// the clones are not added to this Items list.
    /// </summary>
    private async void CopyToAnotherOrder_Executed(object parameter)
    {
      ObjectSelectorComboBox<OrderViewModel> vm;
      using (var context = _dataContextFactory.GetContext())
      {
        IQueryable<Order> query = context.GetQuery<Order>()
          .Where(x => x.ProjectId == ParentViewModel.ProjectId && 
                      x.Id != ParentViewModel.Id &&
                      x.IsActive)
                      .OrderBy(x => x.Stage)
                      .ThenBy(x => x.Id);

        // The orders are materialized before view models are built, so the list stays usable after
        // the context is disposed and the dialog is shown.
        List<OrderViewModel> orders = query
          .ToList()
          .Select(x => new OrderViewModel(this, CommonServices, x))
          .ToList();

        vm = new ObjectSelectorComboBox<OrderViewModel>(GetTranslation.CopyToAnotherOrder, orders, "NameWithStage");
      }

      bool? result = _dialogService.ShowModalDialog(vm.ViewModel);
      if (result.GetValueOrDefault() == true
        && vm.SelectedObject != null)
      {
        int newOrderId = vm.SelectedObject.Id;
        foreach (DesignViewModel designVm in SelectedItems)
        {
          await this.CloneDesignVm(designVm, newOrderId);
        }
      }
    }

    /// <summary>
    /// Runs two dialogs: a style editor for the selected designs, then a choice of which changed
    /// styles to apply. It builds a catalogue dictionary for each selected design and hands the
    /// designs to Fusion through RomFileHelper. Fusion progress then flows through
    /// FusionProgressCallback as in an import.
    /// </summary>
    private async void UpdateRomFiles_Executed(object parameter)
    {
      FusionScriptBase.DeleteAllScriptFiles();


      List<int> designIds;
      try
      {
        using (IDataContext context = _dataContextFactory.GetContext())
        {
          designIds = SelectedItems.Select(x => x.Id).ToList();
          EditStylesViewModel styleCreator = new EditStylesViewModel(context, CommonServices, ProjectId, designIds);
          bool? dialogResult = _dialogService.ShowModalRibbonDialog(styleCreator, 1024, 768);
          // Continues only when the editor is confirmed and has at least one item; every style
          // from every edited item is then pooled into one StyleCollection.
          if (dialogResult.HasValue && dialogResult.Value && styleCreator.Items.Count > 0)
          {
            StyleCollection modifiedStyles = new StyleCollection();
            modifiedStyles.Styles = new List<BriveMex.DataModel.Entities.Style>();

            //Get all styles from creator viewmodel.
            foreach (EditStylesPropertiesViewModel edit in styleCreator.Items)
            {
              modifiedStyles.Styles.AddRange(edit.Entity.Styles);
            }

            SelectModifiedStylesViewModel selectChangedStyleViewModel = new SelectModifiedStylesViewModel(context, CommonServices, designIds, modifiedStyles);
            string title = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(
                                                                                                "Loc.BriveMex.Common.Title.SelectChangedStyles", "Title",
                                                                                                "Valitse muutettavat mallit");
            dialogResult = _dialogService.ShowModalDialog(selectChangedStyleViewModel, title, 1024, 768);

            if (dialogResult.HasValue && dialogResult.Value)
            {
              // Every selected design gets a new DesignCom with an empty dictionary, so only
              // values chosen in this run are sent.
              foreach (DesignViewModel selectedDesign in SelectedItems)
              {
                selectedDesign.DesignCom = new BriveMexDesignCom();
                selectedDesign.DesignCom.CataloguesDictionary =
                    new SerializableDictionary<int, SerializableDictionary<SelectedSelectionValueCom, List<SelectedSelectionValueCom>>>();
              }

              foreach (CatalogueGroupViewModel catalogue in selectChangedStyleViewModel.Catalogues)
              {
                // The catalogue is notified with a null argument before its selection groups and
                // design groups are read.
                catalogue.DependencyDataChanged(null);
                // Maps entity id to view model. The lookup below requires every design in a design
                // group to be among the selected items.
                Dictionary<int, DesignViewModel> selectedDesignsDictionary =
                    SelectedItems.ToDictionary(designVM => designVM.Entity.Id, designVM => designVM);

                foreach (SelectionValueGroupViewModel selection in catalogue.SelectionValueGroups)
                {
                  SelectedSelectionValueCom selectedSelectionValueCom =
                      RomFileHelper.GetSelectedSelectionValueCom(selection.Entity);

                  foreach (DesignGroupViewModel designGroup in selection.DesignGroups)
                  {
                    // Only values whose checkbox is true are used. For example, catalogue 7 with
                    // selection S and checked values V1 and V2 for design 12 gives
                    // dictionary[7][S] = [V1, V2] on design 12.
                    foreach (SelectedSelectionValue selectedValue in
                             designGroup.CheckBoxes.Where(x => x.Value).Select(x => x.Key).ToList())
                    {
                      foreach (Design design in designGroup.Designs)
                      {
                        SerializableDictionary<int, SerializableDictionary<SelectedSelectionValueCom,
                                                                               List<SelectedSelectionValueCom>>>
                             catalogueDictionary = selectedDesignsDictionary[design.Id].DesignCom.CataloguesDictionary;
                        // Missing catalogue and selection entries are created on first use, so
                        // later values append to the same list.
                        if (!catalogueDictionary.ContainsKey(catalogue.Entity.UniqueCatalogueId))
                        {
                          catalogueDictionary.Add(catalogue.Entity.UniqueCatalogueId,
                                                  new SerializableDictionary<SelectedSelectionValueCom,
                                                        List<SelectedSelectionValueCom>>());
                        }

                        var sdic = catalogueDictionary[catalogue.Entity.UniqueCatalogueId];


                        if (!sdic.ContainsKey(selectedSelectionValueCom))
                        {
                          sdic.Add(selectedSelectionValueCom, new List<SelectedSelectionValueCom>());
                        }

                        sdic[selectedSelectionValueCom].Add(
                                                            RomFileHelper.GetSelectedSelectionValueCom(selectedValue));
                      }
                    }
                  }
                }
              }


              _fusionDataPipe = FusionHelper.StartListeningData(FusionDataCallback, _log);
              _fusionUnitPipe = FusionHelper.StartListeningUnits(UpdateDesignCallback, _log);

              RomFileHelper romFileHelper = new RomFileHelper(_dataContextFactory, _dialogService);
              if (await romFileHelper.UpdateRomFiles(SelectedItems, this.FusionClosed, false,
                                                     process => { Process = process; }))
              {
                // As in an import, only designs with a temporary ROM path are queued, and their
                // units and Fusion data are reset.
                _updatedViews =
                    new Queue<DesignViewModel>(SelectedItems.Where(x => !string.IsNullOrEmpty(x.RomFileTempPath)));
                _updateView = null;
                foreach (DesignViewModel design in _updatedViews)
                {
                  design.Units = new ObservableCollectionEx<Unit>();
                  design.LatestDataFromFusion = new Dictionary<string, FusionData>();
                }

                _progressCount = 0;


                var vm = new ProgressDialogViewModel(false);
                // _fusionProgress is assigned inline so the callback has a target; the progress
                // pipe starts before the modal dialog blocks this method.
                vm.SetProgressData(_fusionProgress = new ProgressData());
                _fusionProgressPipe = FusionHelper.StartListeningProgress(FusionProgressCallback, _log);
                _dialogService.ShowModalDialog(vm, GetTranslation.UpdateOfRomFiles, 300, 130);

              }
              else
              {
                // When the helper reports failure, only the data and unit pipes exist and are
                // stopped.
                _fusionDataPipe.StopListening();
                _fusionUnitPipe.StopListening();
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        _dialogService.ShowErrorDialog(ex);
      }
    }

    private void DeleteDesigns_Executed(object parameter)
    {
      using (IDataContext context = _dataContextFactory.GetContext())
      {
        // The translated confirmation text has a fallback that includes the number of selected
        // designs.
        string confirmText =
            Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>(
                                                                                 "Loc.BriveMex.Common.Text.RemoveDesigns", "Text",
                                                                                 $"Poistetaanko valitut {SelectedItems.Count} suunnitelmaa?");

        if (UIHelper.ConfirmDelete(_dialogService, confirmText))
        {
          DeleteSelectedDesigns_SaveChanges(context);
        }
      }
    }

    /// <summary>
    /// Loops over a copy because designs are removed from SelectedItems inside the loop. Designs
    /// not found in the database are still removed from both lists.
    /// </summary>
    public void DeleteSelectedDesigns_SaveChanges(IDataContext context)
    {
      using (new WaitCursor())
      {
        foreach (DesignViewModel design in SelectedItems.ToList())
        {
          Design designModel = context.GetQuery<Design>()
                                       .Include(o => o.RomFile)
                                       .FirstOrDefault(o => o.Id == design.Id);

          if (designModel != null)
          {
            // The design's reference to the ROM file is cleared and saved before the file row is
            // deleted, so the file is not deleted while the design still points to it.
            if (designModel.RomFile != null)
            {
              FileData file = designModel.RomFile;
              designModel.RomFileId = null;
              designModel.RomFile = null;
              context.SaveChanges();
              context.Delete(file);
            }

            context.Delete(designModel);

            context.SaveChanges();
          }

          SelectedItems.Remove(design);
          Items.Remove(design);
        }

        context.SaveChanges();
      }
    }

    /// <summary>
    /// Waits in 10 ms steps until the design has had a full refresh, then holds its RefreshLock
    /// while Fusion is open. Afterwards, each ROM file that Fusion reported and that exists on disk
    /// becomes a new design, filled with the data Fusion returned.
    /// </summary>
    public async void EditDesign_Executed(object parameter)
    {
      Mouse.OverrideCursor = Cursors.Wait;
      OpenDesignBusyCleared = false;
      IsBusy = true;
      var designVM = SelectedItem;
      while (!designVM.FullRefreshPerformed)
      {
        await Task.Delay(10);
      }
      using (await designVM.RefreshLock.WaitAsync())
      {
        await designVM.OpenInFusion(false, false, true);
        // When FusionDataCallback has not cleared the cursor and busy state, they are cleared here
        // so the view is not left busy.
        if (!OpenDesignBusyCleared)
        {
          Mouse.OverrideCursor = null;
          IsBusy = false;
        }

        if (designVM.LatestDataFromFusion != null)
        {
          foreach (string romFile in designVM.LatestDataFromFusion.Keys)
          {
            FusionData importedFusionData = designVM.LatestDataFromFusion[romFile];

            if (!string.IsNullOrEmpty(romFile) && File.Exists(romFile))
            {
              // Each file gets its own context and error handling, so a failing file is logged and
              // shown while the others are still imported.
              using (IDataContext context = _dataContextFactory.GetContext())
              {
                try
                {
                  byte[] romData = File.ReadAllBytes(romFile);
                  // importedDesign is false, so the new design dialog is shown for each file;
                  // useLock is false for the new design's refresh and open.
                  DesignViewModel vm = await AddNewDesign(context, Path.GetFileNameWithoutExtension(romFile), romData, false, false, false);
                  if (vm != null)
                  {
                    vm.RomFileTempPath = romFile;
                    ImportFromFusion importFromFusion = new ImportFromFusion(vm);
                    await importFromFusion.ImportFusionData(false, importedFusionData);
                    await vm.Refresh(true, false, useLock: false);
                    // Pricing is refreshed once per imported file.
                    await vm.GetParentOfType<MainViewModel>().RefreshPricing(false);
                  }
                }
                catch (Exception ex)
                {
                  _log.Error(ex);
                  _dialogService.ShowErrorDialog(ex);
                }
              }
            }
          }
        }
      }
    }

    private void DropFileCommand_Execute(object obj)
    {
    }

    private void ImportRom_Execute(object obj)
    {
      OpenFileDialog openFileDialog = new OpenFileDialog
      {
        Multiselect = true, Title = GetTranslation.ImportRomFile, Filter = GetTranslation.RomFileFilter
      };

      if (openFileDialog.ShowDialog() == true)
      {
        // Empty names are dropped and files are sorted by size, smallest first.
        string[] arr = openFileDialog.FileNames
                                     .Where(x => !string.IsNullOrEmpty(x))
                                     .OrderBy(fileName =>
                                     {
                                       FileInfo fi = new FileInfo(fileName);
                                       return fi.Length;
                                     })
                                     .ToArray();
        ImportRomFiles(arr);
      }
    }

    /// <summary>
    /// Each file owns one unit of the parent progress. A read error from File.ReadAllBytes leaves
    /// this method uncaught, while errors from AddNewDesign are shown and give a null result.
    /// </summary>
    private async Task<DesignViewModel> ImportRomFile(string romFile, ProgressData parentProgress)
    {
      ProgressData progress = parentProgress.StartSubProgress(1, 1, romFile);
      byte[] romData = File.ReadAllBytes(romFile);
      DesignViewModel newDesign = null;
      using (IDataContext context = _dataContextFactory.GetContext())
      {
        try
        {
          newDesign = await AddNewDesign(context, Path.GetFileNameWithoutExtension(romFile), romData, false, true);
        }
        catch (Exception ex)
        {
          _log.Error(ex);
          _dialogService.ShowErrorDialog(ex);
        }
        finally
        {
          progress.Finish();
          // Shows finished files over the file count; with 3 files Max is 6, so the denominator is
          // Max / 2 = 3.
          parentProgress.StatusText = $"{GetTranslation.RomFilesImported}: {parentProgress.Current}/{parentProgress.Max / 2}";
        }
      }

      return newDesign;
    }

    private bool ExportRom_CanExecute(object parameter)
    {
      // Export needs exactly one selected design whose loaded entity has a ROM file.
      return SingleDesignSelected(parameter) && SelectedItem.Entity?.RomFile != null;
    }

    private void ExportRom_Execute(object parameter)
    {
      // The save dialog suggests the design's name as the file name; an empty result means the
      // user cancelled.
      string filename = _dialogService.ShowSaveFileDialog(() =>
                                                            new SaveFileDialog
                                                            {
                                                              Title = GetTranslation.ExportRomFile,
                                                              Filter = GetTranslation.RomFileFilter,
                                                              FileName = SelectedItem.Name
                                                            }
                                                         );
      if (!string.IsNullOrEmpty(filename))
      {
        using (IDataContext context = _dataContextFactory.GetContext())
        {
          // First throws when no FileData row matches the design's RomFileId.
          FileData romFile =
              context.GetQuery<FileData>().First(x => SelectedItem.Entity.RomFileId == x.Id);

          File.WriteAllBytes(filename, romFile.Data);
        }
      }
    }

    private async void ManageDesignApartments_Execute(object parameter)
    {
      // The CanExecute check already requires one selected design; the null check also covers a
      // direct call.
      if (SelectedItem != null)
      {
        await SelectedItem.SelectApartments();
      }
    }

    #endregion
  }
}
