/*
 * Editor view model for one delivery batch. It wraps a DeliveryBatch entity, writes bound
 * properties through to it and lists the editable ones for the base class's auto-save. Unit,
 * quantity, install-unit and volume totals come from matching the batch's apartment designs
 * against the design view models held two parent levels up. ViewModelFromEntity reloads everything
 * from a data context: apartments, custom fields, the price editor and the container-size warning.
 * It also refreshes a server-side state string, which keeps polling itself through a chain of
 * one-shot timers until the service says to stop.
 */
#region

using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UI.PriceEditor;
using Common.UITelerik.Classes;
using Common.UITelerik.Dialogs;
using Common.Utils.Pricing;
using ZALRIRO.Common.Utils;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using BriveMex.FusionSalesService;
using BriveMex.MainUI.CustomFields;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

#endregion

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// Implements IPricingViewModel and hands itself to PriceRowProvider in RefreshPricing, so the
    /// pricing rows are built against this view model.
    /// </summary>
    public class DeliveryBatchViewModel : EntityEditorViewModelBase<DeliveryBatch, DeliveryBatchManagerViewModel>,
        IPricingViewModel
    {
        private int _actualQty;
        private ObservableCollectionEx<ApartmentDesign> _apartments;
        private PriceEditorViewModel _priceEditor;
        private CustomFieldValueContainerViewModel _customFieldContainer;
        private Uri _stateIcon;
        private string _tooltip;
        private string _state;
        private User _user;
        private bool _isDeliveryAddressEditable;
        /// <summary>
        /// One-shot timer for the next state poll; SetRefreshTimer replaces it, and it is null once
        /// the service returns TimeSpan.MaxValue.
        /// </summary>
        private Timer _stateRefreshTimer;

        /// <summary>
        /// Filled in the constructor from OrderStageExtensions; StageText indexes it by the integer
        /// stage, so every stage value must be a valid index here.
        /// </summary>
        public string[] OrderStages { get; }

        public OrderStage OrderStage
        {
            // Read-only enum view of Stage with no change notification of its own; it is current
            // whenever Stage is re-read.
            get => (OrderStage)Stage;
        }

        public bool IsPreOrder
        {
            get => Entity.IsPreOrder;
            set
            {
                Entity.IsPreOrder = value;
                OnPropertyChanged(nameof(IsPreOrder));
                // The icon is derived from IsPreOrder, so it must be re-announced for the
                // checkmark column to update.
                OnPropertyChanged(nameof(IsPreOrderIcon));
            }
        }

        /// <summary>
        /// A null icon means nothing is drawn for batches that are not pre-orders.
        /// </summary>
        public Uri IsPreOrderIcon => IsPreOrder ? Icons.Ok : null;

        public int Stage
        {
            get => (int)Entity.Stage;
            set
            {
                Entity.Stage = (OrderStage)value;
                OnPropertyChanged(nameof(Stage));
                // StageText is derived from Stage through OrderStages, so it is raised here too.
                OnPropertyChanged(nameof(StageText));
            }
        }

        public string StageText => OrderStages[Stage];

        public bool IsDelivered
        {
            get => Entity.IsDelivered;
            set
            {
                Entity.IsDelivered = value;
                OnPropertyChanged(nameof(IsDelivered));
                // Keeps the confirmation-guarded twin in sync when IsDelivered is set directly, as
                // the constructor and reload do without any dialog.
                OnPropertyChanged(nameof(IsDeliveredConfirmModify));
            }
        }

        /// <summary>
        /// UI-facing version of IsDelivered that asks for confirmation; an unchanged value or an
        /// answer other than Yes leaves IsDelivered untouched and raises nothing.
        /// </summary>
        public bool IsDeliveredConfirmModify
        {
            get => IsDelivered;
            set
            {
                if (IsDelivered != value
                    && _dialogService.ShowConfirmDialog(
                        GetTranslation.ConfirmModifyHeader,
                        GetTranslation.ConfirmModify) == DialogService.Result.Yes)
                {
                    IsDelivered = value;
                    OnPropertyChanged(nameof(IsDeliveredConfirmModify));
                    OnPropertyChanged(nameof(IsDelivered));
                }
            }
        }

        public DateTime DateTimeFrom
        {
            get => Entity.DateTimeFrom;
            set
            {
                Entity.DateTimeFrom = value;
                OnPropertyChanged(nameof(DateTimeFrom));
                // Keeps From <= To by dragging To forward, e.g. From moved to 14:00 while To is
                // 12:00 sets To to 14:00; To's own check then finds nothing to fix, so the two
                // setters do not recurse.
                if (DateTimeFrom > DateTimeTo)
                {
                    DateTimeTo = DateTimeFrom;
                }
            }
        }

        public DateTime DateTimeTo
        {
            get => Entity.DateTimeTo;
            set
            {
                Entity.DateTimeTo = value;
                OnPropertyChanged(nameof(DateTimeTo));
                
                // Mirror of the DateTimeFrom rule: moving To before From pulls From back to the
                // same instant.
                if (DateTimeTo < DateTimeFrom)
                {
                    DateTimeFrom = DateTimeTo;
                }
            }
        }

        public int PlannedQty
        {
            get => Entity.PlannedApartments;
            set
            {
                Entity.PlannedApartments = value;
                OnPropertyChanged(nameof(PlannedQty));
            }
        }

        /// <summary>
        /// Held only in this view model; unlike PlannedQty it is not written to the entity.
        /// </summary>
        public int ActualQty
        {
            get => _actualQty;
            set
            {
                _actualQty = value;
                OnPropertyChanged(nameof(ActualQty));
            }
        }

        public string Comment
        {
            get => Entity.Comment;
            set
            {
                Entity.Comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        public ObservableCollectionEx<ApartmentDesign> Apartments
        {
            get => _apartments;
            set
            {
                _apartments = value;
                // Every collection assigned here gets the CollectionChanged handler, which turns
                // item changes into an Apartments notification.
                _apartments.CollectionChanged += Apartments_CollectionChanged;
                OnPropertyChanged(nameof(Apartments));
            }
        }

        /// <summary>
        /// Distinct design objects across all apartments in the batch; every apartment design must
        /// have its Design loaded.
        /// </summary>
        public List<Design> Designs => Apartments.Select(x => x.Design).Distinct().ToList();

        /// <summary>
        /// Maps each ApartmentDesign Id to the valid design view models whose Id equals its
        /// DesignId and whose apartment list contains its apartment; apartment designs with no
        /// match get no key at all.
        /// </summary>
        private Dictionary<int, List<DesignViewModel>> ApartmentDesignViewModels
        {
            get
            {
                Dictionary<int, List<DesignViewModel>> apartmentDesignVmDictionary =
                    new Dictionary<int, List<DesignViewModel>>();

                foreach (ApartmentDesign apartmentDesign in Apartments)
                {
                    foreach (DesignViewModel designVm in ParentViewModel.ParentViewModel.AllValidDesignViewModels)
                    {
                        if (designVm.Apartments.Contains(apartmentDesign.Apartment)
                            && designVm.Id == apartmentDesign.DesignId)
                        {
                            if (!apartmentDesignVmDictionary.ContainsKey(apartmentDesign.Id))
                            {
                                apartmentDesignVmDictionary.Add(
                                    apartmentDesign.Id, new List<DesignViewModel>());
                            }
                            apartmentDesignVmDictionary[apartmentDesign.Id].Add(designVm);
                        }
                    }
                }

                return apartmentDesignVmDictionary;
            }
        }
        
        /// <summary>
        /// Same keys as ApartmentDesignViewModels, with each list of design view models flattened
        /// into their units.
        /// </summary>
        public Dictionary<int, List<Unit>> ApartmentUnits
        {
            get
            {
                return ApartmentDesignViewModels.ToDictionary(
                    x => x.Key,
                    x => x.Value.SelectMany(y => y.Units).ToList());
            }
        }

        /// <summary>
        /// The outer loop runs over design view models and breaks on the first matching apartment,
        /// so each design's units are added once however many apartments use it. For example,
        /// design 7 used by three apartments contributes its units once; the multiplier comes from
        /// QuantityDictionary.
        /// </summary>
        public List<Unit> AllUnits
        {
            get
            {
                List<Unit> units = new List<Unit>();
                
                foreach (DesignViewModel designVm in ParentViewModel.ParentViewModel.AllValidDesignViewModels)
                {
                    foreach (ApartmentDesign apartmentDesign in Apartments)
                    {
                        if (designVm.Apartments.Contains(apartmentDesign.Apartment)
                            && designVm.Id == apartmentDesign.DesignId)
                        {
                            units.AddRange(designVm.Units);
                            break;
                        }
                    }
                }

                return units;
            }
        }
        
        /// <summary>
        /// Groups AllUnits by unit DesignId and pairs each group with its count from
        /// QuantityDictionary. The lookup assumes every unit's DesignId equals the Id of a matched
        /// design view model, or the indexer throws KeyNotFoundException.
        /// </summary>
        public List<UnitsWithQuantity> UnitsWithQuantity
        {
            get
            {
                List<UnitsWithQuantity> retval = new List<UnitsWithQuantity>(); 
                Dictionary<int, List<Unit>> allUnitsDictionary = AllUnits
                    .GroupBy(x => x.DesignId)
                    .ToDictionary(
                    x => x.Key,
                    x => x.ToList());

                foreach (int designId in allUnitsDictionary.Keys)
                {
                    retval.Add(new UnitsWithQuantity(
                        QuantityDictionary[designId],
                        allUnitsDictionary[designId]));
                }

                return retval;
            }
        }

        /// <summary>
        /// Counts matched (apartment design, design view model) pairs per design Id. Example:
        /// apartments A1 and A2 both on design 7, with one matching view model, give {7: 2}.
        /// </summary>
        public Dictionary<int, int> QuantityDictionary
        {
            get
            {
                Dictionary<int, int> quantityDictionary = new Dictionary<int, int>();
                foreach (ApartmentDesign apartmentDesign in Apartments)
                {
                    foreach (DesignViewModel designVm in ParentViewModel.ParentViewModel.AllValidDesignViewModels)
                    {
                        if (designVm.Apartments.Contains(apartmentDesign.Apartment)
                            && designVm.Id == apartmentDesign.DesignId)
                        {
                            if (!quantityDictionary.ContainsKey(designVm.Id))
                            {
                                quantityDictionary.Add(designVm.Id, 1);
                            }
                            else
                            {
                                quantityDictionary[designVm.Id]++;
                            }
                        }
                    }
                }

                return quantityDictionary;
            }
        }

        /// <summary>
        /// Sum of quantity times units per design, e.g. design 7 with quantity 2 and 5 units plus
        /// design 9 with quantity 1 and 3 units gives 13.
        /// </summary>
        public int AllUnitsCount => UnitsWithQuantity.Sum(x => x.Quantity * x.Units.Length);

        /// <summary>
        /// A unit without a UnitType counts as zero install units rather than failing.
        /// </summary>
        public double InstallUnits => UnitsWithQuantity.Sum(x => x.Quantity * x.Units.Sum(y => y.UnitType?.InstallUnits ?? 0));

        /// <summary>
        /// Compared against the project's container size in SetIconAndTooltip to decide whether to
        /// show the warning icon.
        /// </summary>
        public double CubicMeters => UnitsWithQuantity.Sum(x => x.Quantity * x.Units.Sum(a => a.CubicMeters));
        
        /// <summary>
        /// Write-only: disposes the previous editor's provider when it is disposable, then wraps
        /// the new provider in a fresh PriceEditorViewModel.
        /// </summary>
        public PriceRowProvider PriceProvider
        {
            set
            {
                if (_priceEditor != null)
                {
                    (_priceEditor.Provider as IDisposable)?.Dispose();
                }

                PriceEditor = new PriceEditorViewModel(value);
            }
        }

        public PriceEditorViewModel PriceEditor
        {
            get => _priceEditor;
            set
            {
                _priceEditor = value;
                OnPropertyChanged(nameof(PriceEditor));
            }
        }

        /// <summary>
        /// Reading this has a side effect: it recomputes IsDeliveryAddressEditable from the
        /// "DeliveryToOwnStorage" field, whose value must be a bool. A true value locks the address
        /// and copies the customer's address in. The backing container must be non-null before the
        /// first read, which the constructor ensures.
        /// </summary>
        public CustomFieldValueContainerViewModel CustomFieldContainer
        {
            get
            {
                bool isContainer = !_customFieldContainer.CustomFields
                    .Any(x => x.Key == "DeliveryToOwnStorage" && (bool) x.Value);
                if (IsDeliveryAddressEditable != isContainer)
                {
                    IsDeliveryAddressEditable = isContainer;
                }

                return _customFieldContainer;
            }
            set
            {
                _customFieldContainer = value;
                OnPropertyChanged(nameof(CustomFieldContainer));
                OnPropertyChanged(nameof(CustomFieldsVisible));
            }
        }

        public bool CustomFieldsVisible
        {
            // Hides the custom field area both before a container exists and when the batch has no
            // custom fields.
            get => _customFieldContainer != null && _customFieldContainer.CustomFields.Count > 0;
        }

        public List<int> OrderIds
        {
            get
            {
                // One entry per distinct order among the apartment designs; each one needs its
                // Design navigation loaded.
                return Apartments.Select(x => x.Design.OrderId).Distinct().ToList();
            }
        }

        public int ApartmentCount
        {
            get
            {
                // Counts distinct apartment Ids, since one apartment can appear once per design.
                return Apartments.Select(x => x.ApartmentId).Distinct().Count();
            }
        }

        public Uri StateIcon
        {
            get => _stateIcon;
            set
            {
                _stateIcon = value;
                OnPropertyChanged(nameof(StateIcon));
                // WarningVisible is derived from the icon, so it is raised alongside it.
                OnPropertyChanged(nameof(WarningVisible));
            }
        }

        public string Tooltip
        {
            get => _tooltip;
            set
            {
                _tooltip = value;
                OnPropertyChanged(nameof(Tooltip));
            }
        }

        /// <summary>
        /// Reference comparison with Icons.Warning, the only non-Ok icon SetIconAndTooltip assigns.
        /// </summary>
        public bool WarningVisible => StateIcon == Icons.Warning;

        public string State
        {
            get => _state;
            set
            {
                _state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        public string DeliveryStreetAddress
        {
            get => Entity.DeliveryStreetAddress;
            set
            {
                Entity.DeliveryStreetAddress = value;
                OnPropertyChanged(nameof(DeliveryStreetAddress));
            }
        }

        public string DeliveryIndex
        {
            get => Entity.DeliveryIndex;
            set
            {
                Entity.DeliveryIndex = value;
                OnPropertyChanged(nameof(DeliveryIndex));
            }
        }

        public string DeliveryCity
        {
            get => Entity.DeliveryCity;
            set
            {
                Entity.DeliveryCity = value;
                OnPropertyChanged(nameof(DeliveryCity));
            }
        }

        public string DeliveryCountry
        {
            get => Entity.DeliveryCountry;
            set
            {
                Entity.DeliveryCountry = value;
                OnPropertyChanged(nameof(DeliveryCountry));
            }
        }

        public User User
        {
            get => _user;
            set
            {
                _user = value;
                OnPropertyChanged(nameof(User));
            }
        }

        /// <summary>
        /// Only the true-to-false transition copies the logged-in user's customer address over the
        /// four delivery fields. That requires User.Customer.Address to be non-null, and the fields
        /// are in AutoSaveProperties, so the overwrite goes through the same path as manual edits.
        /// </summary>
        public bool IsDeliveryAddressEditable
        {
            get => _isDeliveryAddressEditable;
            set
            {
                if (!value && _isDeliveryAddressEditable)
                {
                    DeliveryStreetAddress = User.Customer.Address.Street;
                    DeliveryIndex = User.Customer.Address.Index;
                    DeliveryCity = User.Customer.Address.City;
                    DeliveryCountry = User.Customer.Address.Country;
                }

                _isDeliveryAddressEditable = value;
                OnPropertyChanged(nameof(IsDeliveryAddressEditable));
            }
        }

        /// <summary>
        /// User is set first because IsDeliveryAddressEditable, triggered through
        /// CustomFieldContainer, reads the user's customer address. The copies from the entity into
        /// itself only raise notifications. The state timer is not started here; the first
        /// RefreshState call in ViewModelFromEntity does that.
        /// </summary>
        public DeliveryBatchViewModel(
            DeliveryBatchManagerViewModel parent,
            CommonUiServices commonServices,
            DeliveryBatch deliveryBatch) : base(parent, commonServices, deliveryBatch)
        {
            User = parent.CommonServices.LoginService.LoggedInUser;
            IsDelivered = deliveryBatch.IsDelivered;
            DateTimeFrom = deliveryBatch.DateTimeFrom;
            DateTimeTo = deliveryBatch.DateTimeTo;
            PlannedQty = deliveryBatch.PlannedApartments;
            Comment = deliveryBatch.Comment;
            DeliveryStreetAddress = deliveryBatch.DeliveryStreetAddress;
            DeliveryIndex = deliveryBatch.DeliveryIndex;
            DeliveryCity = deliveryBatch.DeliveryCity;
            DeliveryCountry = deliveryBatch.DeliveryCountry;
            
            // The apartment collection is built from this list, so a missing list becomes an empty
            // one.
            if (deliveryBatch.ApartmentDesigns == null)
            {
                deliveryBatch.ApartmentDesigns = new List<ApartmentDesign>();
            }

            Apartments = new ObservableCollectionEx<ApartmentDesign>(deliveryBatch.ApartmentDesigns);
            using (IDataContext context = _dataContextFactory.GetContext())
            {
                // Custom fields and the warning icon are read through a short-lived context;
                // SetIconAndTooltip needs Apartments already assigned because it reads
                // CubicMeters.
                CustomFieldContainer = new CustomFieldValueContainerViewModel(
                    this, CommonServices, deliveryBatch.GetCustomFields(context));
                
                SetIconAndTooltip(context);
            }

            OrderStages = OrderStageExtensions.ToList().ToArray();
            // Registers Apartments, AllUnits and InstallUnits as property chains with the base
            // class; the AllUnits notification is the one DeliveryBatchViewModel_PropertyChanged
            // forwards to the parent.
            AddPropertyChain(
                nameof(Apartments),
                nameof(AllUnits));
            AddPropertyChain(
                nameof(AllUnits),
                nameof(InstallUnits));
            // Registered only after all initial assignments above, together with enabling
            // auto-save.
            AutoSaveProperties.AddRange(
                nameof(DateTimeFrom),
                nameof(DateTimeTo),
                nameof(IsDelivered),
                nameof(Comment),
                nameof(IsPreOrder),
                nameof(Stage),
                nameof(DeliveryStreetAddress),
                nameof(DeliveryIndex),
                nameof(DeliveryCity),
                nameof(DeliveryCountry));
            IsAutoSaveEnabled = true;
            PropertyChanged += DeliveryBatchViewModel_PropertyChanged;
            IsAutoInvalidateEnabled = true;
            InvalidateParent = true;
        }

        /// <summary>
        /// Runs on the finalizer thread and releases the price provider only when it implements
        /// IDisposable.
        /// </summary>
        ~DeliveryBatchViewModel()
        {
            (PriceEditor?.Provider as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Reloads the batch by the current Id and returns it, or null when it no longer exists. A
        /// full refresh with no price editor yet loads the apartments and builds pricing even
        /// before the null check. A minor refresh on a project without a "ContainerSize" field just
        /// takes the batch's own apartment designs and skips the icon. Any other existing batch
        /// gets its warning icon recalculated, with apartments requeried on full refreshes.
        /// </summary>
        protected override async Task<DeliveryBatch> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            DeliveryBatch deliveryBatch = context.GetQuery<DeliveryBatch>()
                .Include(x => x.ApartmentDesigns)
                .FirstOrDefault(x => x.Id == Id);

            // Full load with navigations included, because AllUnits, OrderIds and the pricing rows
            // read Apartment and Design from each item.
            if (!minorRefresh && PriceEditor == null)
            {
                Apartments = new ObservableCollectionEx<ApartmentDesign>(
                    context.GetQuery<ApartmentDesign>()
                        .Include(x => x.Apartment.House)
                        .Include(x => x.Design)
                        .Where(x => x.DeliveryBatchId == Id)
                        .ToList());
                await RefreshPricing();
            }

            if (deliveryBatch != null)
            {
                IsDelivered = deliveryBatch.IsDelivered;
                DateTimeFrom = deliveryBatch.DateTimeFrom;
                DateTimeTo = deliveryBatch.DateTimeTo;
                PlannedQty = deliveryBatch.PlannedApartments;
                Comment = deliveryBatch.Comment;
                DeliveryStreetAddress = deliveryBatch.DeliveryStreetAddress;
                DeliveryIndex = deliveryBatch.DeliveryIndex;
                DeliveryCity = deliveryBatch.DeliveryCity;
                DeliveryCountry = deliveryBatch.DeliveryCountry;
                CustomFieldContainer = new CustomFieldValueContainerViewModel(
                    this, CommonServices, deliveryBatch.GetCustomFields(context));
                // Also re-arms the polling timer from the service's answer.
                RefreshState(context);
                
                Project project = context.GetQuery<Project>().FirstOrDefault(x => x.Id == ParentViewModel.ProjectId);
                if (project != null)
                {
                    // On a minor refresh, projects without a container size need no fresh query or
                    // icon check, so the included ApartmentDesigns are reused as they are.
                    if (minorRefresh
                        && !project.GetFixedCustomFields(context, true).TypeDictionary.ContainsKey("ContainerSize"))
                    {
                        Apartments = new ObservableCollectionEx<ApartmentDesign>(deliveryBatch.ApartmentDesigns);
                    }
                    else
                    {
                        if (!minorRefresh)
                        {
                            // Full refresh requeries apartments with their Apartment.House and
                            // Design navigations, even if the block above already loaded them.
                            Apartments = new ObservableCollectionEx<ApartmentDesign>(
                                context.GetQuery<ApartmentDesign>()
                                    .Include(x => x.Apartment.House)
                                    .Include(x => x.Design)
                                    .Where(x => x.DeliveryBatchId == deliveryBatch.Id)
                                    .ToList());
                        }

                        // Pricing is built once; later refreshes keep the existing editor and its
                        // provider.
                        if (PriceEditor == null)
                        {
                            await RefreshPricing();
                        }
                        SetIconAndTooltip(context);
                    }
                }
            }

            return deliveryBatch;
        }

        /// <summary>
        /// Elapsed handler for the state timer. It opens its own context because
        /// System.Timers.Timer without a SynchronizingObject raises Elapsed on a thread-pool
        /// thread, so State changes are announced from that thread.
        /// </summary>
        public void RefreshState(object sender, ElapsedEventArgs e)
        {
            using (IDataContext context = _dataContextFactory.GetContext())
            {
                RefreshState(context);
            }
        }

        /// <summary>
        /// The service returns both the state text and the delay before the next poll, so each call
        /// schedules the following one.
        /// </summary>
        public void RefreshState(IDataContext context)
        {
            (string state, TimeSpan refreshRate) = ServiceCalls.GetState(Id, context);
            State = state;
            SetRefreshTimer(refreshRate);
        }

        /// <summary>
        /// The old timer is stopped and disposed first, so at most one poll is pending.
        /// TimeSpan.MaxValue ends polling, and any other rate must be a positive millisecond count
        /// that Timer accepts.
        /// </summary>
        public void SetRefreshTimer(TimeSpan refreshRate)
        {
            if (_stateRefreshTimer != null)
            {
                _stateRefreshTimer.Stop();
                _stateRefreshTimer.Dispose();
                _stateRefreshTimer = null;
            }

            if (refreshRate == TimeSpan.MaxValue)
            {
                return;
            }

            // AutoReset false fires Elapsed once; repetition comes only from RefreshState calling
            // back into this method.
            _stateRefreshTimer = new Timer(refreshRate.TotalMilliseconds)
            {
                AutoReset = false,
            };

            _stateRefreshTimer.Elapsed += RefreshState;
            _stateRefreshTimer.Start();
        }

        /// <summary>
        /// Starts from the Ok icon and switches to Warning only when the project has a positive
        /// container size and the batch volume exceeds it. For example, a 30 m³ container and 32.5
        /// m³ of units give a tooltip with "30.00". The project must exist, and Tooltip is only
        /// assigned on the warning path.
        /// </summary>
        private void SetIconAndTooltip(IDataContext context)
        {            
            Uri icon = Icons.Ok;
            
            double containerSize = context.GetQuery<Project>()
                .FirstOrDefault(x => x.Id == ParentViewModel.ProjectId)
                .GetFixedCustomFields(context, true).ContainerSize;
            if (containerSize > 0
                && CubicMeters > containerSize)
            {
                icon = Icons.Warning;
                Tooltip = string.Format(GetTranslation.ContainerSizeExceededFormat, containerSize.ToString("N2"));
            }
            
            StateIcon = icon;
        }

        private void Apartments_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Move is left out, since reordering changes none of the derived totals.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add
                || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove
                || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset
                || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                OnPropertyChanged(nameof(Apartments));
            }
        }

        /// <summary>
        /// Forwards the AllUnits change to the manager view model, together with its SelectedUnits,
        /// so totals shown there follow this batch.
        /// </summary>
        private void DeliveryBatchViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AllUnits))
            {
                ParentViewModel.OnPropertyChanged(new List<string>(), nameof(this.AllUnits));
                ParentViewModel.OnPropertyChanged(new List<string>(), nameof(ParentViewModel.SelectedUnits));
            }
        }

        /// <summary>
        /// When the main pricing table is hidden, designs of active orders in the Manage stage are
        /// reloaded one after another before the price provider is built. IsBusy covers the whole
        /// operation.
        /// </summary>
        private async Task RefreshPricing()
        {
            MainViewModel mainVm = ParentViewModel.ParentViewModel.ParentViewModel;
            IsBusy = true;

            if (mainVm.PricingsTableIsHidden)
            {
                foreach (DesignManagerViewModel designManagerVm in
                    mainVm.OrderMainViewModels.Where(x => x.Stage == OrderStage.Manage && x.OrderEditorViewModel.IsActive)
                        .Select(x => x.OrderDesignsViewModel))
                {
                    await designManagerVm.LoadDesigns(false);
                }
            }

            PriceProvider = new PriceRowProvider(
                this,
                _dataContextFactory,
                mainVm.ProjectId,
                true,
                delegate
                {
                    // Callback from the provider: rebuilds only the editor around the same
                    // provider, going through PriceEditor rather than PriceProvider so the
                    // provider is not disposed.
                    PriceEditor = new PriceEditorViewModel(PriceEditor.Provider);
                },
                PricingModeFlags.None,
                true);
            IsBusy = false;
        }
    }
}
