/*
 * Drives one order's editing screen, which has three tabs: general info at index 0, designs at 1
 * and apartments at 2. When the order is loaded by Id, it is given three child view models for
 * those tabs and one for the editor. It listens to them through weak property-changed
 * subscriptions and forwards their selection changes as new property panels and re-evaluated
 * commands. SelectedTabIndex decides which child supplies selected units, selected designs,
 * property view models and ribbon tabs. Returning to the general info tab reloads the order and
 * refreshes the design and general-info children. The customer commands open modal dialogs and
 * then save the chosen customer onto the order through SetCustomer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.DataModel.Models;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using Common.Utils;
using ZALRIRO.Common.Utils;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Helpers;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.ViewModels
{
    public class OrderMainViewModel : EntityEditorViewModelBase<Order,MainViewModel>, IMainAreaViewModel, IPricingViewModel
    {
        public DelegateCommand AddCustomerCommand { get; private set; }
        public DelegateCommand EditCustomerCommand { get; private set; }
        public DelegateCommand SearchCustomerCommand { get; private set; }
        public DelegateCommand ShowHistoryCommand { get; private set; }

        /// <summary>
        /// Both unit lists come from the designs child, whichever tab is showing, so they are
        /// unavailable until that child has been assigned.
        /// </summary>
        public List<Unit> AllUnits => OrderDesignsViewModel.AllUnits;

        public List<UnitsWithQuantity> UnitsWithQuantity => OrderDesignsViewModel.AllUnitsWithQuantity;
        /// <summary>
        /// Each entry's quantity is multiplied by the summed cubic meters of its units, and the
        /// products are added. For example, quantity 3 with units of 0.5 and 1.0 m³ gives 3 × 1.5 =
        /// 4.5; an empty list gives 0.
        /// </summary>
        public double CubicMeters => UnitsWithQuantity.Sum(x => x.Quantity*x.Units.Sum(a=>a.CubicMeters));
        
        public List<Unit> SelectedUnits
        {
            get
            {
                var units = new List<Unit>();
                // Dispatcher.Invoke runs the lambda synchronously on the UI thread, so a
                // background caller still gets the filled list back. On the general info tab
                // neither branch runs and an empty list is returned.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (IsDesignsTabSelected)
                    {
                        units = OrderDesignsViewModel.SelectedUnits;
                    }
                    else if (IsApartmentsTabSelected)
                    {
                        units = OrderApartmentsViewModel.SelectedUnits;
                    }
                });

                return units;
            }
            set
            {
                // The assigned value is not stored. Setting only raises a change notification and
                // clears the parent's selection.
                OnPropertyChanged(nameof(SelectedUnits));
                ParentViewModel.SelectedUnits = null;
            }
        }

        public List<Design> SelectedDesigns
        {
            get
            {
                var designs = new List<Design>();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (IsDesignsTabSelected)
                    {
                        designs = OrderDesignsViewModel.SelectedItems.Select(x=>x.Entity)
                            .ToList();
                    }
                    else if (IsApartmentsTabSelected)
                    {
                        // Each selected apartment's designs are flattened into one list, so a
                        // design shared by two selected apartments appears twice.
                        designs = OrderApartmentsViewModel.SelectedItems.SelectMany(x=>x.Designs)
                            .ToList();
                    }
                });


                return designs;
            }
            set
            {
                OnPropertyChanged(nameof(SelectedDesigns));
                // As with SelectedUnits, the assigned value is discarded; only the notification
                // and the clearing of the parent's selection happen.
                ParentViewModel.SelectedDesigns = null;
            }
        }

        private RadTabItem _selectedTab;
        public RadTabItem SelectedTab
        {
            get => _selectedTab;
            set
            {
                var old = _selectedTab;
                _selectedTab = value;
                OnPropertyChanged(nameof(SelectedTab));
                OnPropertyChanged(nameof(PropertyViewModels));
                // RibbonTabs is re-raised only when a previous tab existed and its Name differs.
                // The first assignment, with old null, and reselection of the same tab skip it.
                if (old is not null && old.Name != _selectedTab?.Name)
                {
                    OnPropertyChanged(nameof(RibbonTabs));
                }
            }
        }

        private OrderStage _stage;
        private int _selectedTabIndex;

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                var oldValue = _selectedTabIndex;
                _selectedTabIndex = value;

                OnPropertyChanged(nameof(SelectedTabIndex));

                // Only a move from a later tab back to general info (for example 2 → 0) triggers a
                // full reload on a thread-pool task. The initial 0 → 0 set in Initialize, or moves
                // between tabs 1 and 2, do not.
                if (oldValue > 0 && value == 0)
                {
                    Task.Run(async () => { await Refresh(true); });
                }
            }
        }
        
        public OrderStage Stage
        {
            get => _stage;
            set
            {
                _stage = value;
                OnPropertyChanged(nameof(Stage));
            }
        }

        public string StageText => _stage.AsString();

        public string Name => OrderEditorViewModel?.Name;

        /// <summary>
        /// Used when no specific order is loaded: the base gets 0 instead of an order, and the
        /// child view models are left unset.
        /// </summary>
        public OrderMainViewModel(MainViewModel mainVM, CommonUiServices services, OrderStage stage) 
            : base(mainVM, services, 0)
        {
            Stage = stage;
            Initialize();
        }

        public OrderMainViewModel(MainViewModel mainVM, CommonUiServices services, Order order) 
            : base(mainVM, services, order)
        {
            Stage = order.Stage;
            // An order-backed screen is explicitly not the root, which enables the per-tab
            // property panels and the customer search command.
            IsOrderRoot = false;
            OrderGeneralInfoViewModel = new OrderGeneralInfoViewModel(this, services, order.Id);
            OrderEditorViewModel = new OrderEditorViewModel(this, services, order.ProjectId, order);
            OrderDesignsViewModel = new DesignManagerViewModel(this, services);
            OrderApartmentsViewModel = new OrderApartmentsViewModel(this, services, order.Id);
            Initialize();
        }


        /// <summary>
        /// Shared by both constructors and run after the children, if any, exist. It resets the tab
        /// to general info, shows the apartments tab only when the license has the ProjectVersion
        /// feature, and creates the commands.
        /// </summary>
        private void Initialize()
        {
            SelectedTabIndex = 0;
            IsApartmentsTabVisible = CommonServices.LicenseService.IsFeatureEnabled(Features.ProjectVersion);
            AddCustomerCommand = new DelegateCommand(AddCustomer_Executed);
            SearchCustomerCommand = new DelegateCommand(SearchCustomer_Executed, OrderSelected);
            EditCustomerCommand = new DelegateCommand(EditCustomer_Executed, EditCustomer_CanExecute);
            // The can-execute predicate always returns false, so the history button stays
            // disabled; the command is also left out of Commands.
            ShowHistoryCommand = new DelegateCommand(ShowHistoryCommand_Executed, x => false);

            AddPropertyChain(nameof(SelectedTab), nameof(SelectedUnits));
            Commands.AddRange(new[]
                {
                    AddCustomerCommand,
                    SearchCustomerCommand,
                    EditCustomerCommand
                }
            );
        }

        /// <summary>
        /// Reloads the order by Id with its designs, each design's apartment links and each link's
        /// apartment. The two totals are recomputed from that graph, then the children are
        /// refreshed in turn.
        /// </summary>
        protected override async Task<Order> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            var entity = context.GetQuery<Order>()
                .Where(o => o.Id == Id)
                .Include(o => o.Designs)
                .ThenInclude(x => x.ApartmentsForDesign)
                .ThenInclude(x => x.Apartment)
                .FirstOrDefault();

            // When no order matches, Number, Stage and the totals keep their previous values, but
            // the UI notifications and child refreshes still run and null is returned.
            if (entity != null)
            {
                Number = entity.Number;
                Stage = entity.Stage;
                // For example, two designs with 3 and 5 apartment links give ApartmentsTotal 8 and
                // UniqueDesignsTotal 2.
                ApartmentsTotal = entity.Designs
                    .Sum(o => o.ApartmentsForDesign.Count);
                UniqueDesignsTotal = entity.Designs
                    .Count;
            }

            // Tab and notification changes are posted to the UI thread and awaited before the
            // children refresh. A tab index of -1 (nothing selected) is reset to general info.
            await Application.Current.Dispatcher.BeginInvoke(() =>
            {
                if (SelectedTabIndex == -1)
                {
                    SelectedTabIndex = 0;
                }

                OnPropertyChanged(nameof(RibbonTabs));
                OnPropertyChanged(nameof(PropertyViewModels));
            });

            if (OrderDesignsViewModel is not null)
            {
                await OrderDesignsViewModel.Refresh(false, true);
            }

            // The general-info child loads its order as well; nothing else refreshes it.
            if (OrderGeneralInfoViewModel is not null)
            {
                await OrderGeneralInfoViewModel.Refresh(false, false);
            }

            return entity;
        }

        /// <summary>
        /// Loads the order fresh in the caller's context and sets its Customer to the matching
        /// record, or to null when customerVM is null (Id -1 matches nothing unless a customer has
        /// that Id). The change is saved before the editor's CustomerVM is updated. If the order no
        /// longer exists, nothing is saved and the editor keeps its customer.
        /// </summary>
        public void SetCustomer(IDataContext context, CustomerViewModel customerVM)
        {
            var order = context.GetQuery<Order>()
                .Where(o => o.Id == Id)
                .FirstOrDefault();

            if (order != null)
            {
                var customerId = customerVM?.Id ?? -1;
                order.Customer = context.GetQuery<Customer>()
                    .Where(o => o.Id == customerId)
                    .FirstOrDefault();

                context.SaveChanges();
                OrderEditorViewModel.CustomerVM = customerVM;
            }
        }

        public int ApartmentCount => OrderDesignsViewModel.ApartmentCount;

        #region child_viewmodels

        /// <summary>
        /// A single-element list holding this order's Id, for consumers that work on several
        /// orders.
        /// </summary>
        public List<int> OrderIds => new() { Id };
        public int ProjectId => ParentViewModel.ProjectId;
        public int OrderId => Id;

        private OrderGeneralInfoViewModel _orderGeneralInfoViewModel;
        public OrderGeneralInfoViewModel OrderGeneralInfoViewModel
        {
            get => _orderGeneralInfoViewModel;
            set
            {
                _orderGeneralInfoViewModel = value;
                OnPropertyChanged(nameof(OrderGeneralInfoViewModel));
            }
        }

        
        private OrderEditorViewModel _orderEditorViewModel;
        public OrderEditorViewModel OrderEditorViewModel
        {
            get => _orderEditorViewModel;
            set
            {
                _orderEditorViewModel = value;
                OnPropertyChanged(nameof(OrderEditorViewModel));
                // The subscription is weak, so the child does not keep this view model alive. The
                // setter adds a handler for each new value and does not remove one from the
                // previous editor.
                WeakEventManager<OrderEditorViewModel, PropertyChangedEventArgs>.AddHandler(
                    value, nameof(INotifyPropertyChanged.PropertyChanged), EditorViewModel_PropertyChanged);
            }
        }
        

        private DesignManagerViewModel _orderDesignsViewModel;
        public DesignManagerViewModel OrderDesignsViewModel
        {
            get => _orderDesignsViewModel;
            set
            {
                _orderDesignsViewModel = value;
                OnPropertyChanged(nameof(OrderDesignsViewModel));
                // Lets selection-count changes in the designs grid switch the property panel
                // between single and mass editing.
                WeakEventManager<DesignManagerViewModel, PropertyChangedEventArgs>.AddHandler(
                    value, nameof(INotifyPropertyChanged.PropertyChanged), DesignsViewModel_PropertyChanged);
            }
        }

        private OrderApartmentsViewModel _orderApartmentsViewModel;
        public OrderApartmentsViewModel OrderApartmentsViewModel
        {
            get => _orderApartmentsViewModel;
            set
            {
                _orderApartmentsViewModel = value;
                OnPropertyChanged(nameof(OrderApartmentsViewModel));
                // Same role as the designs subscription, for the apartments grid.
                WeakEventManager<OrderApartmentsViewModel, PropertyChangedEventArgs>.AddHandler(
                    value, nameof(INotifyPropertyChanged.PropertyChanged), ApartmentsViewModel_PropertyChanged);
            }
        }

        #endregion

        
        private long _number;
        public long Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChanged(nameof(Number));
            }
        }

        private long _apartmentsTotal;
        public long ApartmentsTotal
        {
            get => _apartmentsTotal;
            set
            {
                _apartmentsTotal = value;
                OnPropertyChanged(nameof(ApartmentsTotal));
            }
        }

        private long _uniqueDesignsTotal;
        public long UniqueDesignsTotal
        {
            get => _uniqueDesignsTotal;
            set
            {
                _uniqueDesignsTotal = value;
                OnPropertyChanged(nameof(UniqueDesignsTotal));
            }
        }

        private bool _isOrderRoot;
        public bool IsOrderRoot
        {
            get => _isOrderRoot;
            set
            {
                _isOrderRoot = value;
                OnPropertyChanged(nameof(IsOrderRoot));
            }
        }

        private bool _isApartmentsTabVisible;
        public bool IsApartmentsTabVisible
        {
            get => _isApartmentsTabVisible;
            set
            {
                _isApartmentsTabVisible = value;
                OnPropertyChanged(nameof(IsApartmentsTabVisible));
            }
        }

        /// <summary>
        /// These three flags fix the tab order that SelectedTabIndex, PropertyViewModels and
        /// RibbonTabs all rely on: 0 general info, 1 designs, 2 apartments.
        /// </summary>
        public bool IsGeneralInfoTabSelected => SelectedTabIndex == 0;
        public bool IsDesignsTabSelected => SelectedTabIndex == 1;
        public bool IsApartmentsTabSelected => SelectedTabIndex == 2;

        RadRibbonTab _orderRibbonTab;
        private RadRibbonTab OrderRibbonTab
        {
            get
            {
                // Created once on first access with the general-info groups and then reused, so
                // later changes to those groups are not picked up by this tab.
                if (_orderRibbonTab == null)
                {
                    _orderRibbonTab = CommonServices.RibbonService.CreateTab(this, LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Orders", "Header", "Tilaukset"), GeneralInfoTabRibbonGroups);
                }

                return _orderRibbonTab;
            }
        }


        /// <summary>
        /// Lazily yields the panel(s) for the current tab. A root screen yields nothing, and so
        /// does an index outside 0–2, such as -1.
        /// </summary>
        public IEnumerable<IViewModelBaseExtension> PropertyViewModels
        {
            get
            {
                if (IsOrderRoot)
                {
                    yield break;
                }

                switch (SelectedTabIndex)
                {
                    case 0: yield return OrderEditorViewModel;
                        break;
                    case 1:
                        // With two or more selected rows the mass-edit view model is shown. With
                        // one or none, SelectedItem is yielded, which may be null when nothing is
                        // selected.
                        if (OrderDesignsViewModel.SelectedItems.Count > 1)
                        {
                            yield return OrderDesignsViewModel.MassViewModel;
                        }
                        else
                        {
                            yield return OrderDesignsViewModel.SelectedItem;
                        }

                        break;
                    case 2:
                        if (OrderApartmentsViewModel.SelectedItems.Count > 1)
                        {
                            yield return OrderApartmentsViewModel.MassViewModel;
                        }
                        else
                        {
                            yield return OrderApartmentsViewModel.SelectedItem;
                        }

                        break;
                }
            }
            // The value is ignored; assigning only forces bindings to re-read the getter.
            set
            {
                OnPropertyChanged(nameof(PropertyViewModels));
            }
        }

        /// <summary>
        /// The order tab is always yielded first, and the current tab's own ribbon tab is yielded
        /// second and marked selected. For example, index 1 yields the order tab plus the designs
        /// tab with the designs tab selected, while index 0 yields only the order tab, selected.
        /// </summary>
        public IEnumerable<RadRibbonTab> RibbonTabs
        {
            get
            {
                if (IsGeneralInfoTabSelected)
                {
                    OrderRibbonTab.IsSelected = true;
                }

                yield return OrderRibbonTab;

                if (IsDesignsTabSelected)
                {
                    OrderDesignsViewModel.DesignRibbonTab.IsSelected = true;
                    yield return OrderDesignsViewModel.DesignRibbonTab;
                }
                else if (IsApartmentsTabSelected)
                {
                    OrderApartmentsViewModel.ApartmentsRibbonTab.IsSelected = true;
                    yield return OrderApartmentsViewModel.ApartmentsRibbonTab;
                }
            }
        }

        /// <summary>
        /// Builds three groups (order actions, stage, customer) with fresh controls on every
        /// enumeration. Order add, clone, delete and stage copy are routed to the parent's
        /// commands, while history and the customer buttons use this view model's commands.
        /// </summary>
        public IEnumerable<RadRibbonGroup> GeneralInfoTabRibbonGroups
        {
            get
            {
                var group = new RadRibbonGroup
                {
                    Header = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Orders", "Header", "Tilaukset"),
                    VariantsSource = RibbonHelper.Variants
                };

                var button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.New", "Header", "Uusi"), Icons.AddNew,
                    ParentViewModel.AddOrderCommand);
                group.Items.Add(button);

                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Clone", "Header", "Kloonaa"), Icons.Clone,
                    ParentViewModel.CloneOrderCommand);
                group.Items.Add(button);

                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Remove", "Header", "Poista"), Icons.Delete,
                    ParentViewModel.DeleteOrderCommand);
                group.Items.Add(button);

                yield return group;

                group = new RadRibbonGroup
                {
                    Header = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Stage", "Header", "Vaihe"),
                    VariantsSource = RibbonHelper.Variants
                };

                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.History", "Header", "Historia"),
                    Icons.History,
                    ShowHistoryCommand);
                group.Items.Add(button);

                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.CopyToNextStage", "Header", "Kopioi seuraavaan vaiheeseen"),
                    Icons.Clone,
                    ParentViewModel.CopyOrderToNextStageCommand);
                group.Items.Add(button);

                yield return group;

                group = new RadRibbonGroup
                {
                    Header = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Customer", "Header", "Asiakas"),
                    VariantsSource = RibbonHelper.Variants
                };

                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.New", "Header", "Uusi"), Icons.AddNew,
                    AddCustomerCommand);
                group.Items.Add(button);

                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Search", "Header", "Hae"), Icons.Search,
                    SearchCustomerCommand);
                group.Items.Add(button);

                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Edit", "Header", "Muokkaa"), Icons.Edit,
                    EditCustomerCommand);
                group.Items.Add(button);

                yield return group;
            }
        }

        #region handlers

        /// <summary>
        /// A change in how many design rows are selected can switch the panel between single and
        /// mass view models. Command re-evaluation is posted to the UI thread because the event may
        /// arrive elsewhere.
        /// </summary>
        private void DesignsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OrderDesignsViewModel.SelectedItemsCount))
            {
                OnPropertyChanged(nameof(PropertyViewModels));
                Application.Current.Dispatcher.BeginInvoke(() => { InvalidateCommands(); });
            }
        }

        /// <summary>
        /// Mirrors the designs handler for the apartments grid.
        /// </summary>
        private void ApartmentsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OrderApartmentsViewModel.SelectedItemsCount))
            {
                OnPropertyChanged(nameof(PropertyViewModels));
                Application.Current.Dispatcher.BeginInvoke(() => { InvalidateCommands(); });
            }
        }

        /// <summary>
        /// Only the editor's Name is forwarded, because this view model's Name reads straight from
        /// the editor.
        /// </summary>
        private void EditorViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Name))
            {
                OnPropertyChanged(e.PropertyName);
            }
        }

        private void ShowNotImplementedDialog()
        {
            CommonServices.DialogService.ShowErrorDialog("Not Implemented");
        }

        /// <summary>
        /// Can-execute for customer search: enabled only when a specific order is loaded, not on
        /// the root screen.
        /// </summary>
        private bool OrderSelected(object parameter)
        {
            return !IsOrderRoot;
        }


        // Välilehti Asiakas ->
        private async void AddCustomer_Executed(object parameter)
        {
            using var context = _dataContextFactory.GetContext(false);
            var vm = new NewCustomerViewModel(CommonServices, false)
            {
                SelectedUnits = new ObservableCollectionEx<CustomerUnitViewModel>()
            };
            var r = _dialogService.ShowModalDialog(vm);
            if (r == true)
            {
                var customerVm = new CustomerViewModel(null, CommonServices, vm.Id);
                await customerVm.Refresh();
                SetCustomer(context, customerVm);
            }
        }

        /// <summary>
        /// Reuses the editor's existing customer view model in the modal dialog with auto-save
        /// turned on, so edits are saved through that view model rather than through SetCustomer.
        /// </summary>
        private void EditCustomer_Executed(object parameter)
        {
            using var context = _dataContextFactory.GetContext();
            if (OrderEditorViewModel != null && OrderEditorViewModel.CustomerVM != null)
            {
                var vm = OrderEditorViewModel.CustomerVM;
                vm.IsAutoSaveEnabled = true;
                vm.SelectedUnits = new ObservableCollectionEx<CustomerUnitViewModel>();
                _dialogService.ShowModalDialog(vm);
            }
        }

        public bool EditCustomer_CanExecute(object parameter)
        {
            return OrderEditorViewModel != null && OrderEditorViewModel.CustomerVM != null && OrderEditorViewModel.CustomerVM != null;
        }

        private void SearchCustomer_Executed(object parameter)
        {
            using var context = _dataContextFactory.GetContext();
            var vm = new SearchCustomerViewModel(this, CommonServices);
            // The search dialog opens at a fixed 900 × 600 size. On OK its SelectedItem is saved
            // as the order's customer, and a null selection clears the customer.
            var r = _dialogService.ShowModalDialog(vm, string.Empty, 900, 600);
            if (r == true)
            {
                SetCustomer(context, vm.SelectedItem);
            }
        }

        private void ShowHistoryCommand_Executed(object parameter)
        {
            ShowNotImplementedDialog();
        }

        #endregion
    }
}
