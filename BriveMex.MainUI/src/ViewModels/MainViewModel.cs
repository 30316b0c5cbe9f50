/*
 * Drives the main window of a project-management WPF application. It loads one project into a
 * tree: the project node, then stage roots for leads, offers and orders, an optional deliveries
 * node, and the individual orders. The main area shows the view model of whichever node is
 * selected, and the ribbon combines fixed tabs with that view model's own tabs. Order commands
 * work through short-lived data contexts and then change the tree in place instead of reloading
 * it. Pricing is rebuilt in the background by RefreshPricing whenever the selection or the pricing
 * panel's visibility changes, and loading a nonzero project first moves its styles to the newest
 * non-archived Fusion catalogue versions.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UI.PriceEditor;
using Common.UITelerik.Classes;
using Common.UITelerik.Dialogs;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Models;
using BriveMex.MainUI.Views;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// Besides managing the project tree, this class implements IPricingViewModel by forwarding
    /// UnitsWithQuantity, OrderIds and ApartmentCount to the view model of the selected node.
    /// </summary>
    public class MainViewModel : EntityObjectManagerViewModel<TreeViewItem, Project>, IPricingViewModel
    {
        /// <summary>
        /// RefreshPricing runs each rebuild inside `using (await _pricingLock.WaitAsync())`, so the
        /// lock is released when that block ends, also when the rebuild throws; the constructor
        /// arguments are passed to LockOptions as they stand.
        /// </summary>
        private readonly LockOptions _pricingLock = new LockOptions(1, 1, TimeSpan.Zero);

        public MainViewModel(CommonUiServices commonServices)
            : base(commonServices, 0)
        {
            // Runs first so that every command property and UserActionTab exist before any later
            // step or binding reads them.
            InitializeCommands();
            NavigationBarHeader = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.ProjectExplorer", "Header", "Projektinhallinta");

            OpenProjectViewModel = new OpenProjectViewModel(this, commonServices);
            ReportManagerViewModel = new ReportManagerViewModel(this, CommonServices);
            SettingsManagerViewModel = new SettingsManagerViewModel(this, commonServices);

            CustomerManagerViewModel = new CustomerManagerViewModel(this, commonServices);
            // Selecting a customer in the manager opens it for editing through the manager's own
            // edit handler.
            CustomerManagerViewModel.CustomerSelectedCallback = CustomerManagerViewModel.EditCustomer_Executed;

            UnitCatalogueViewModel = new UnitCatalogueViewModel(this, CommonServices);

            AboutViewModel = new AboutViewModel(this, commonServices);

            // This assignment must come after UnitCatalogueViewModel is created, because the
            // setter starts UnitCatalogueViewModel.Refresh on a worker thread.
            UnitCatalogueIsHidden = true;
            // The setter raises RibbonTabs and starts RefreshPricing. That call returns at once,
            // because the table is hidden and no refresh is forced.
            PricingsTableIsHidden = true;

            // Update SelectedUnits-property when selected item changes
            AddPropertyChain("SelectedItem", nameof(SelectedUnits));
        }

        /// <summary>
        /// Disposes the current price provider when this view model is finalized. The
        /// null-conditional chain does nothing when there is no editor, and a provider that does
        /// not implement IDisposable is left alone.
        /// </summary>
        ~MainViewModel()
        {
            (PriceEditor?.Provider as IDisposable)?.Dispose();
        }

        #region *** Properties ***

        /// <summary>
        /// Both callbacks are invoked only after the docking layout has actually been written or
        /// read; null callbacks are skipped.
        /// </summary>
        public Action LayoutSavedCallback { get; set; }
        public Action LayoutLoadedCallback { get; set; }

        /// <summary>
        /// Alias for the base class Id. Assigning Id, as RemoveCommand_Executed does with 0,
        /// changes this value immediately.
        /// </summary>
        public int ProjectId => Id;

        /// <summary>
        /// Prefixes the localized pricing title with the selected order's name. When a delivery is
        /// selected it uses the first top-level node's name instead, which is the project node
        /// built by LoadProject, and with neither selected only the title remains. Example: with
        /// order "A-1" selected the result is "A-1 " followed by the translated title.
        /// </summary>
        public string PriceEditorTitle
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (SelectedOrderMainViewModel != null)
                {
                    sb.Append(SelectedItem.Name);
                    sb.Append(' ');
                }
                else if (SelectedDeliveryMainViewModel != null)
                {
                    sb.Append(Items[0].Name);
                    sb.Append(' ');
                }
                sb.Append(Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Title.Pricing", "Title", "Hinnoittelu"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// The getter reads the provider out of the current editor, so it returns null when
        /// PriceEditor is null or wraps another provider type. The setter disposes the outgoing
        /// provider, then either wraps the incoming one in a new PriceEditorViewModel or clears the
        /// editor for null.
        /// </summary>
        public PriceRowProvider PriceProvider
        {
            get => PriceEditor?.Provider as PriceRowProvider;
            set
            {
                if (_priceEditor != null && _priceEditor.Provider is IDisposable disposableProvider)
                    disposableProvider.Dispose();

                if (value != null)
                    PriceEditor = new PriceEditorViewModel(value);
                else
                    PriceEditor = null;

                // The PriceEditor setter raises its own notification; this one updates bindings on
                // PriceProvider as well.
                OnPropertyChanged(nameof(PriceProvider));
            }
        }

        /// <summary>
        /// There is no equality check, so every assignment raises PropertyChanged, even when the
        /// same instance is assigned again.
        /// </summary>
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
        /// Assigned from outside. While it is null, the save-layout and load-layout commands return
        /// without doing anything.
        /// </summary>
        public RadDocking DockingLayoutControl { get; set; }

        public string NavigationBarHeader
        {
            get => _navigationBarHeader;
            set
            {
                if (_navigationBarHeader != value)
                {
                    _navigationBarHeader = value;
                    OnPropertyChanged(nameof(NavigationBarHeader));
                }
            }
        }

        public bool HasDocumentHost
        {
            get => _hasDocumentHost;
            set
            {
                if (_hasDocumentHost != value)
                {
                    _hasDocumentHost = value;
                    OnPropertyChanged(nameof(HasDocumentHost));
                }
            }
        }

        public bool IsBackStageOpen
        {
            get => _isBackStageOpen;
            set
            {
                if (_isBackStageOpen != value)
                {
                    _isBackStageOpen = value;
                    OnPropertyChanged(nameof(IsBackStageOpen));

                    // Closing the backstage re-raises RibbonTabs, because that getter returns null
                    // while the backstage is open. It also clears the backstage selection, so the
                    // next opening starts with no page selected.
                    if (!value)
                    {
                        OnPropertyChanged(nameof(RibbonTabs));
                        SelectedBackstageItem = null;
                    }
                }
            }
        }

        public object SelectedBackstageItem
        {
            get => _selectedBackstageItem;
            set
            {
                _selectedBackstageItem = value;
                OnPropertyChanged(nameof(SelectedBackstageItem));
            }
        }

        public IMainAreaViewModel SelectedViewModel
        {
            get => _selectedViewModel;
            set
            {
                if (_selectedViewModel != value)
                {
                    _selectedViewModel = value;
                    OnPropertyChanged(nameof(SelectedViewModel));

                    if (value is ViewModelBase viewModel)
                    {
                        // Removing the handler before adding it keeps exactly one subscription
                        // when the same view model is selected again later, so its RibbonTabs
                        // changes are forwarded only once. Through the weak event manager, the
                        // child does not keep this view model alive.
                        WeakEventManager<ViewModelBase, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler(viewModel, "PropertyChanged", ViewModelBase_PropertyChanged);
                        WeakEventManager<ViewModelBase, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(viewModel, "PropertyChanged", ViewModelBase_PropertyChanged);
                    }

                    // The title depends on which order or delivery is selected, so it is refreshed
                    // on every real change of the main area.
                    OnPropertyChanged(nameof(PriceEditorTitle));
                }
                // This line is outside the equality check, so pricing is requested on every
                // assignment, including a repeat of the current view model. RefreshPricing itself
                // returns at once while the table is hidden or a rebuild is already running.
                Task.Run(async () => await RefreshPricing());
            }
        }

        /// <summary>
        /// Yields the selected node's view model only when it is an entity editor with a positive
        /// Id that also implements IPricingViewModel. Otherwise it returns null, and the forwarding
        /// properties near RefreshPricing then return null or 0.
        /// </summary>
        public IPricingViewModel SelectedPricingViewModel
        {
            get
            {
                if (SelectedItem?.ViewModel is IEntityEditorViewModelBase entityEditor && entityEditor.Id > 0)
                    return entityEditor as IPricingViewModel;

                return null;
            }
        }

        /// <summary>
        /// An order view model whose Id is zero or less yields null, the same as having no order
        /// selected.
        /// </summary>
        public OrderMainViewModel SelectedOrderMainViewModel
        {
            get
            {
                if (SelectedItem?.ViewModel is OrderMainViewModel orderMainViewModel && orderMainViewModel.Id > 0)
                    return orderMainViewModel;

                return null;
            }
        }

        /// <summary>
        /// Unlike the order case, any delivery view model counts here, with no Id check.
        /// </summary>
        public DeliveryMainViewModel SelectedDeliveryMainViewModel
        {
            get
            {
                if (SelectedItem?.ViewModel is DeliveryMainViewModel deliveryMainViewModel)
                    return deliveryMainViewModel;

                return null;
            }
        }

        public NewProjectViewModel NewProjectViewModel
        {
            get => _newProjectViewModel;
            set
            {
                if (_newProjectViewModel != value)
                {
                    _newProjectViewModel = value;
                    OnPropertyChanged(nameof(NewProjectViewModel));
                }
            }
        }

        public OpenProjectViewModel OpenProjectViewModel
        {
            get => _openProjectViewModel;
            set
            {
                if (_openProjectViewModel != value)
                {
                    _openProjectViewModel = value;
                    OnPropertyChanged(nameof(OpenProjectViewModel));
                }
            }
        }

        public ReportManagerViewModel ReportManagerViewModel
        {
            get => _reportManagerViewModel;
            set
            {
                if (_reportManagerViewModel != value)
                {
                    _reportManagerViewModel = value;
                    OnPropertyChanged(nameof(ReportManagerViewModel));
                }
            }
        }

        public AboutViewModel AboutViewModel
        {
            get => _aboutViewModel;
            set
            {
                if (_aboutViewModel != value)
                {
                    _aboutViewModel = value;
                    OnPropertyChanged(nameof(AboutViewModel));
                }
            }
        }

        public bool IsNewProjectDefault //Just for UI
        {
            get => _isNewProjectDefault;
            set
            {
                _isNewProjectDefault = value;
                OnPropertyChanged(nameof(IsNewProjectDefault));
            }
        }

        public bool IsOpenProjectDefault //Just for UI
        {
            get => _isOpenProjectDefault;
            set
            {
                _isOpenProjectDefault = value;
                OnPropertyChanged(nameof(IsOpenProjectDefault));
            }
        }

        public SettingsManagerViewModel SettingsManagerViewModel
        {
            get => _settingsManagerViewModel;
            set
            {
                _settingsManagerViewModel = value;
                OnPropertyChanged(nameof(SettingsManagerViewModel));
            }
        }

        public CustomerManagerViewModel CustomerManagerViewModel
        {
            get => _customerManagerViewModel;
            set
            {
                _customerManagerViewModel = value;
                OnPropertyChanged(nameof(CustomerManagerViewModel));
            }
        }

        public bool IsSettingsSelected
        {
            get => _isSettingsSelected;
            set
            {
                _isSettingsSelected = value;
                OnPropertyChanged(nameof(IsSettingsSelected));
            }
        }

        public bool IsNewProjectSelected
        {
            get => _isNewProjectSelected;
            set
            {
                _isNewProjectSelected = value;
                OnPropertyChanged(nameof(IsNewProjectSelected));

                // Each time the new-project page is selected, a fresh NewProjectViewModel is
                // built, so input from an earlier attempt is not carried over. Its callbacks
                // either load the created project or just close the backstage.
                if (value)
                    NewProjectViewModel = new NewProjectViewModel(this, CommonServices) { ProjectCreatedCallback = OnNewProjectCreated, OperationCancelledCallback = OnNewProjectCancelled };
            }
        }

        public bool UnitCatalogueIsHidden
        {
            get => _unitCatalogueIsHidden;
            set
            {
                _unitCatalogueIsHidden = value;
                // The catalogue is refreshed on a worker thread on every assignment, whether the
                // panel is being shown or hidden.
                Task.Run(() => UnitCatalogueViewModel.Refresh());
                OnPropertyChanged(nameof(UnitCatalogueIsHidden));
            }
        }

        public bool PricingsTableIsHidden
        {
            get => _pricingsTableIsHidden;
            set
            {
                _pricingsTableIsHidden = value;
                OnPropertyChanged(nameof(PricingsTableIsHidden));
                // CreateDefaultRibbonTabs yields the pricing tab only while the table is visible,
                // so RibbonTabs is re-raised here. Showing the table also starts a rebuild; after
                // hiding it, RefreshPricing returns at once.
                OnPropertyChanged(nameof(RibbonTabs));
                Task.Run(async () => await RefreshPricing());
            }
        }

        public UnitCatalogueViewModel UnitCatalogueViewModel
        {
            get => _unitCatalogueViewModel;
            set
            {
                _unitCatalogueViewModel = value;
                OnPropertyChanged(nameof(UnitCatalogueViewModel));
            }
        }

        /// <summary>
        /// Returns the unit list of the selected order or delivery, or a new empty list when
        /// neither is selected. The setter ignores its value and only raises PropertyChanged.
        /// </summary>
        public List<Unit> SelectedUnits
        {
            get
            {
                List<Unit> list = new List<Unit>();
                if (SelectedOrderMainViewModel != null)
                {
                    list = SelectedOrderMainViewModel.SelectedUnits;
                }
                if (SelectedDeliveryMainViewModel != null)
                {
                    list = SelectedDeliveryMainViewModel.SelectedUnits;
                }
                return list;
            }
            set
            {
                OnPropertyChanged(nameof(SelectedUnits));
            }
        }

        /// <summary>
        /// When the main area shows an order, returns that order's designs. Otherwise it
        /// concatenates the designs of every top-level node whose view model is an order. The
        /// setter ignores its value and only raises PropertyChanged.
        /// </summary>
        public List<Design> SelectedDesigns
        {
            get
            {
                List<Design> list = new List<Design>();
                if (SelectedViewModel is OrderMainViewModel orderVM)
                {
                    list = orderVM.SelectedDesigns;
                }
                else if (Items != null)
                {
                    foreach (TreeViewItem item in Items)
                    {
                        if (item.ViewModel is OrderMainViewModel viewmodel)
                        {
                            list.AddRange(viewmodel.SelectedDesigns);
                        }
                    }
                }

                return list;
            }
            set
            {
                OnPropertyChanged(nameof(SelectedDesigns));
            }
        }

        /// <summary>
        /// Treats the first top-level node as the project node built by LoadProject. The cast
        /// throws if that node holds another view model type; null is returned while the tree is
        /// empty or null.
        /// </summary>
        public ProjectMainViewModel ProjectMainViewModel
        {
            get
            {
                if (Items == null || Items.Count == 0)
                {
                    return null;
                }
                return (ProjectMainViewModel)Items[0].ViewModel;
            }
        }

        /// <summary>
        /// Walks exactly three levels: top-level nodes, their children (the stage roots), and the
        /// children of those. It therefore collects the orders under whichever stage roots exist;
        /// order nodes at any other depth are not seen.
        /// </summary>
        public List<OrderMainViewModel> OrderMainViewModels
        {
            get
            {
                List<OrderMainViewModel> list = new List<OrderMainViewModel>();
                if (Items != null)
                {
                    foreach (TreeViewItem item in Items)
                    {
                        foreach (TreeViewItem item2 in item.Items)
                        {
                            foreach (TreeViewItem orderItem2 in item2.Items)
                            {
                                if (orderItem2.ViewModel is OrderMainViewModel viewmodel)
                                {
                                    list.Add(viewmodel);
                                }
                            }
                        }
                    }
                }
                return list;
            }
        }

        #region *** Commands ***

        public DelegateCommand PreviewShowCompassCommand { get; private set; }
        public DelegateCommand TreeViewSelectionChangedCommand { get; private set; }
        public DelegateCommand ActivateStartingViewCommand { get; private set; }
        public DelegateCommand ShowHistoryCommand { get; private set; }
        public DelegateCommand EditSelectionsCommand { get; private set; }
        public DelegateCommand AddOrderCommand { get; private set; }
        public DelegateCommand ExitCommand { get; private set; }
        public DelegateCommand RemoveCommand { get; private set; }
        public DelegateCommand SaveLayoutCommand { get; private set; }
        public DelegateCommand LoadLayoutCommand { get; private set; }
        public DelegateCommand ViewVariablesCommand { get; private set; }
        public DelegateCommand InitializePricingCommand { get; private set; }
        public DelegateCommand OpenItemCatalogueCommand { get; private set; }
        public DelegateCommand OpenPricingsCommand { get; private set; }
        public DelegateCommand CloneOrderCommand { get; private set; }
        public DelegateCommand CopyOrderToNextStageCommand { get; private set; }
        public DelegateCommand DeleteOrderCommand { get; private set; }
        public DelegateCommand ChangeNumberCommand { get; private set; }
        public DelegateCommand ChangeStateCommand { get; private set; }

        /// <summary>
        /// Lets the base class's delete action follow the selection. A project node maps to
        /// RemoveCommand, and any order node, stage roots included, maps to DeleteOrderCommand. Any
        /// other selection, or none, gives null.
        /// </summary>
        public override DelegateCommand DeleteItemsCommand
        {
            get
            {
                if (SelectedItem?.ViewModel == null)
                    return null;

                object vm = SelectedItem.ViewModel;

                if (vm is ProjectMainViewModel)
                    return RemoveCommand;

                if (vm is OrderMainViewModel)
                    return DeleteOrderCommand;

                return null;
            }
        }

        private void InitializeCommands()
        {
            PreviewShowCompassCommand = new DelegateCommand(PreviewShowCompass_Executed);
            TreeViewSelectionChangedCommand = new DelegateCommand(TreeViewSelectionChanged_Executed);
            SaveLayoutCommand = new DelegateCommand(SaveLayout_Executed);
            LoadLayoutCommand = new DelegateCommand(LoadLayout_Executed);
            ActivateStartingViewCommand = new DelegateCommand(ActivateStartingView_Executed);

            ExitCommand = new DelegateCommand(ExitCommand_Executed);

            // Project
            OpenItemCatalogueCommand = new DelegateCommand(OpenItemCatalogueCommand_Execute);
            OpenPricingsCommand = new DelegateCommand(OpenPricingsCommand_Execute);
            ViewVariablesCommand = new DelegateCommand(ViewVariablesCommand_Executed);

            // History is never executable, because its CanExecute always returns false. The
            // project-level commands below are enabled only through ProjectLoaded.
            ShowHistoryCommand = new DelegateCommand(ShowHistory_Executed, x => false);
            EditSelectionsCommand = new DelegateCommand(EditSelectionsCommand_Executed, ProjectLoaded);
            RemoveCommand = new DelegateCommand(RemoveCommand_Executed, ProjectLoaded);
            ChangeNumberCommand = new DelegateCommand(ChangeNumberCommand_Execute, ProjectLoaded);
            ChangeStateCommand = new DelegateCommand(ChangeStateCommand_Execute, ProjectLoaded);

            // Order
            AddOrderCommand = new DelegateCommand(AddOrder_Executed, IsOrderOrOrderRootSelected);
            // Adding an order works on a stage root or on an order. Cloning, deleting and
            // initializing pricing require a non-root order, as checked by IsOrderSelected.
            CloneOrderCommand = new DelegateCommand(CloneOrderCommand_Executed, IsOrderSelected);
            DeleteOrderCommand = new DelegateCommand(DeleteOrderCommand_Executed, IsOrderSelected);
            CopyOrderToNextStageCommand = new DelegateCommand(CopyOrderToNextStage_Executed, CopyOrderToNextStage_CanExecute);

            // Pricing
            InitializePricingCommand = new DelegateCommand(InitializePricingCommand_Executed, IsOrderSelected);

            // User actions:
            UserAction deleteProject = new UserAction(GetTranslation.Delete, Icons.Delete, RemoveCommand);
            UserAction changeNumber = new UserAction(GetTranslation.ChangeNumber, Icons.Edit, ChangeNumberCommand);
            UserAction projectHistory = new UserAction(GetTranslation.History, Icons.History, ShowHistoryCommand);
            UserAction changeState = new UserAction(GetTranslation.ChangeState, Icons.Edit, ChangeStateCommand);

            UserAction editSelections = new UserAction(GetTranslation.EditSelections, Icons.Catalog, EditSelectionsCommand);

            UserAction newOrder = new UserAction(GetTranslation.New, Icons.AddNew, AddOrderCommand);
            UserAction cloneOrder = new UserAction(GetTranslation.Clone, Icons.Clone, CloneOrderCommand);
            UserAction deleteOrder = new UserAction(GetTranslation.Delete, Icons.Delete, DeleteOrderCommand);

            UserAction copyToNextStage = new UserAction(GetTranslation.CopyToNextStage, Icons.Clone, CopyOrderToNextStageCommand);

            // The same projectHistory action appears in both the State group and the Stage group.
            UserActionTab = new UserActionTab(GetTranslation.Project, new UserActionGroup[]
            {
                new UserActionGroup(GetTranslation.Project, new UserAction[]
                {
                    deleteProject,
                    changeNumber
                }),
                new UserActionGroup(GetTranslation.State, new UserAction[]
                {
                    projectHistory,
                    changeState
                }),
                new UserActionGroup(GetTranslation.Selections, new UserAction[]
                {
                    editSelections
                }),
                new UserActionGroup(GetTranslation.Orders, new UserAction[]
                {
                    newOrder,
                    cloneOrder,
                    deleteOrder
                }),
                new UserActionGroup(GetTranslation.Stage, new UserAction[]
                {
                    projectHistory,
                    copyToNextStage
                })
            });
            SetCommands(new DelegateCommand[]
            {
                PreviewShowCompassCommand,
                TreeViewSelectionChangedCommand,
                ActivateStartingViewCommand,
                ShowHistoryCommand,
                CopyOrderToNextStageCommand,
                EditSelectionsCommand,
                ChangeNumberCommand,
                AddOrderCommand,
                ExitCommand,
                RemoveCommand,
                SaveLayoutCommand,
                LoadLayoutCommand,
                ViewVariablesCommand,
                InitializePricingCommand,
                CloneOrderCommand,
                DeleteOrderCommand,
                ChangeStateCommand
            });
        }

        /// <summary>
        /// True when a project is open (Id is not 0) and the command gets either no parameter or a
        /// tree node whose view model's type is exactly ProjectMainViewModel; a derived type does
        /// not match. Example: with Id 5, an order node as parameter gives false and a null
        /// parameter gives true.
        /// </summary>
        private bool ProjectLoaded(object parameter)
        {
            return ProjectId != 0 && (parameter == null || (parameter is TreeViewItem item && item.ViewModel.GetType() == typeof(ProjectMainViewModel)));
        }

        private void RemoveCommand_Executed(object obj)
        {
            string confirmationMessage = (string)GetTranslation.GetDefault("Kohteen poistaminen poistaa kaikki kohteeseen liittyvät tiedot esim. tarjoukset, tilaukset, suunnitelmat ja asuntorekisterin. \r\n\r\nOletko aivan varma että haluat poistaa \"" + ProjectMainViewModel.Name + "\" kohteen?", "ConfirmDeleteProject");
            if (UIHelper.ConfirmDelete(_dialogService, confirmationMessage))
            {
                using (IDataContext context = _dataContextFactory.GetContext())
                {
                    Project project = context.GetQuery<Project>().FirstOrDefault(x => x.Id == ProjectId);
                    // The project is only marked inactive, not deleted; its row stays in the
                    // database.
                    project.IsActive = false;
                    context.SaveChanges();

                    // ProjectId returns Id, so the load below receives 0. LoadProject then clears
                    // the tree instead of reloading the removed project, and the backstage reopens
                    // so another project can be picked.
                    Id = 0;
                    LoadProject(ProjectId);
                    IsBackStageOpen = true;
                }
            }
        }

        private void ExitCommand_Executed(object obj)
        {
            Close();
        }

        private void PreviewShowCompass_Executed(object parameter)
        {
            if (parameter is PreviewShowCompassEventArgs e)
            {
                DockHelper.PreviewShowCompass(e);
            }
        }

        /// <summary>
        /// This is async void, so the command handler returns before RefreshUI has finished.
        /// </summary>
        private async void TreeViewSelectionChanged_Executed(object parameter)
        {
            await RefreshUI(SelectedItem);
        }

        /// <summary>
        /// Opens the backstage and preselects the Open page when the Project query returns any row,
        /// or the New page otherwise. The two flags are always set as an exclusive pair.
        /// </summary>
        private void ActivateStartingView_Executed(object parameter)
        {
            IsBackStageOpen = true;
            using (IDataContext context = _dataContextFactory.GetContext())
            {
                if (context.GetQuery<Project>().Any())
                {
                    IsOpenProjectDefault = true;
                    IsNewProjectDefault = false;
                }
                else
                {
                    IsNewProjectDefault = true;
                    IsOpenProjectDefault = false;
                }
            }
        }

        private void ShowHistory_Executed(object parameter)
        {
            ShowNotImplementedDialog();
        }

        /// <summary>
        /// The dialog edits entities tracked by this context. SaveChanges runs only when the dialog
        /// returns true, so cancelled edits are dropped when the context is disposed.
        /// </summary>
        private void EditSelectionsCommand_Executed(object parameter)
        {
            using (IDataContext context = _dataContextFactory.GetContext())
            {
                EditSelectionsViewModel vm = new EditSelectionsViewModel(context, CommonServices, ProjectId);
                if (_dialogService.ShowModalRibbonDialog(vm, 1024, 768) == true)
                {
                    context.SaveChanges();
                }
            }
        }

        private void AddOrder_Executed(object parameter)
        {
            using (IDataContext context = _dataContextFactory.GetContext())
            {
                // Nothing happens unless the selected node holds an order view model. Its Stage,
                // whether it is a root or an order, becomes the stage of the new order.
                if (SelectedItem.ViewModel is OrderMainViewModel orderVm)
                {
                    var stage = orderVm.Stage;

                    NewOrderViewModel viewModel = new NewOrderViewModel(this, CommonServices, ProjectId, stage);
                    bool dialogResult = _dialogService.ShowModalDialog(viewModel) == true;
                    // -1 stands for a cancelled dialog, so the lookup below is expected to find
                    // nothing and no node is added.
                    int orderId = -1;
                    if (dialogResult)
                    {
                        orderId = viewModel.Id;
                    }
                    // Loads the order with its customer, customer unit and the customer's units,
                    // the same includes that GetOrders uses when it builds the tree.
                    Order newOrder = context.GetQuery<Order>()
                        .Include(o => o.Customer)
                        .Include(o => o.CustomerUnit)
                        .Include(o => o.Customer.Units)
                        .Where(o => o.Id == orderId).FirstOrDefault();


                    if (newOrder != null)
                    {
                        TreeViewItem orderItem = new TreeViewItem(newOrder.Name);
                        OrderMainViewModel vm = new OrderMainViewModel(this, CommonServices, newOrder);
                        orderItem.ViewModel = vm;
                        orderItem.HasDocumentHost = true;
                        // The new node goes under the first child of the project node that holds
                        // an order view model with the new order's stage. That parent is found by
                        // stage, not by the current selection.
                        Items[0].Items.Where(x => x.ViewModel is OrderMainViewModel).FirstOrDefault(x => ((OrderMainViewModel)x.ViewModel).Stage == newOrder.Stage).Items.Add(orderItem);
                        SelectedItem = orderItem;
                    }
                }
            }
        }

        /// <summary>
        /// No stage is passed, so the clone keeps the source stage and is placed beside the
        /// original.
        /// </summary>
        private void CloneOrderCommand_Executed(object obj)
        {
            var selectedViewModel = SelectedOrderMainViewModel;
            CloneOrderVm(selectedViewModel);
        }

        /// <summary>
        /// Only a non-root order whose stage is below Active can be copied forward. Because of
        /// &amp;&amp;, the stage is read only after IsOrderSelected has returned true.
        /// </summary>
        private bool CopyOrderToNextStage_CanExecute(object parameter)
        {
            var selectedViewModel = SelectedOrderMainViewModel;
            return IsOrderSelected(parameter) && selectedViewModel.Stage < OrderStage.Active;
        }

        private void CopyOrderToNextStage_Executed(object parameter)
        {
            var selectedViewModel = SelectedOrderMainViewModel;
            // Stage + 1 is the enum member with the next numeric value. The clone is placed under
            // the root for that stage.
            CloneOrderVm(selectedViewModel, selectedViewModel.Stage + 1);
        }

        private void DeleteOrderCommand_Executed(object obj)
        {
            using (IDataContext context = _dataContextFactory.GetContext())
            {
                OrderMainViewModel vm = SelectedOrderMainViewModel;
                Order orderEntity = context.GetQuery<Order>().FirstOrDefault(x => x.Id == vm.Id);
                // An order that is no longer in the database is only removed from the tree.
                if (orderEntity == null)
                {
                    RemoveOrderFromUi(SelectedItem);
                    return;
                }
                // The parent node is the stage root. Its Stage decides whether the messages below
                // talk about an order or an offer.
                OrderMainViewModel orderVm = (OrderMainViewModel)this.SelectedItem.Parent.ViewModel;

                // Orders still flagged IsActive are refused, so only inactive ones can be deleted
                // permanently.
                if (orderEntity.IsActive)
                {
                    string message = orderVm.Stage == OrderStage.Active
                        ? LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.UnableToDeleteActiveOrder", "Text", "Aktiivista tilausta ei voi poistaa pysyvästi. Merkitse tilaus epäaktiiviseksi, mikäli haluat poistaa sen.")
                        : LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.UnableToDeleteActiveOffer", "Text", "Aktiivista tarjousta ei voi poistaa pysyvästi. Merkitse tarjous epäaktiiviseksi, mikäli haluat poistaa sen.");
                    _dialogService.ShowErrorDialog(message);
                    return;
                }

                string confirmationMessage = orderVm.Stage != OrderStage.Active
                    ? LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.RemoveOfferConfirmation", "Text", "Tarjouksen poistaminen poistaa kaikki tarjoukseen liittyvät tiedot esim. suunnitelmat.\r\n \r\nOletko aivan varma että haluat poistaa tarjouksen \"" + SelectedOrderMainViewModel.Name + "\" pysyvästi?")
                    : LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.RemoveOrderConfirmation", "Text", "Tilauksen poistaminen poistaa kaikki tilaukseen liittyvät tiedot esim. suunnitelmat.\r\n \r\nOletko aivan varma että haluat poistaa tilaukseen \"" + SelectedOrderMainViewModel.Name + "\" pysyvästi?");
                if (UIHelper.ConfirmDelete(_dialogService, confirmationMessage))
                {
                    // The wait cursor covers the delete, the save and the tree update.
                    using (new WaitCursor())
                    {
                        context.Delete(orderEntity);
                        context.SaveChanges();
                        RemoveOrderFromUi(SelectedItem);
                    }
                }
            }

            // Removes the node from its parent and selects the parent, so the main area falls back
            // to the stage root.
            void RemoveOrderFromUi(TreeViewItem selectedItem)
            {
                TreeViewItem item = selectedItem;
                TreeViewItem parent = item.Parent;
                parent.Items.Remove(item);
                SelectedItem = parent;
            }
        }

        /// <summary>
        /// After a confirmed dialog, the project view model is refreshed with reset so that the new
        /// number is shown.
        /// </summary>
        private async void ChangeNumberCommand_Execute(object obj)
        {
            ProjectNumberViewModel vm = new ProjectNumberViewModel(this, CommonServices, Entity);
            bool? result = _dialogService.ShowModalDialog(vm, (string)GetTranslation.ProjectNumber);
            if (result == true)
            {
                await ProjectMainViewModel.Refresh(reset: true);
            }
        }

        /// <summary>
        /// Offers every ProjectState row, with the project's current state preselected. The chosen
        /// state's Id is written and saved through the same context, and then the project view
        /// model is refreshed.
        /// </summary>
        private async void ChangeStateCommand_Execute(object obj)
        {
            using (IDataContext context = _dataContextFactory.GetContext())
            {
                var project = context.GetQuery<Project>().First(x => x.Id == ProjectId);
                List<ProjectState> list;
                list = context.GetQuery<ProjectState>().ToList();
                var objectSelector = new ObjectSelectorComboBox<ProjectState>((string)GetTranslation.SelectNewState, list, "Name", project.State);
                bool? state = _dialogService.ShowModalDialog(objectSelector.ViewModel, "");
                if (state == true)
                {
                    project.ProjectStateId = objectSelector.SelectedObject.Id;
                    context.SaveChanges();
                    await ProjectMainViewModel.Refresh(reset: true);
                }
            }
        }

        private void SaveLayout_Executed(object parameter)
        {
            if (DockingLayoutControl == null)
                return;

            // The layout is kept per user and per assembly in isolated storage under a fixed file
            // name. FileMode.Create overwrites any earlier layout.
            using (var storage = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForAssembly())
            using (var stream = storage.OpenFile("BriveMex_MainView_Layout.xml", System.IO.FileMode.Create))
            {
                DockingLayoutControl.SaveLayout(stream);
                // The callback runs after SaveLayout has returned, while the stream is still open.
                LayoutSavedCallback?.Invoke();
            }
            return;
        }

        private void LoadLayout_Executed(object parameter)
        {
            if (DockingLayoutControl == null)
                return;

            using (var storage = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForAssembly())
            {
                // A missing file means no layout has been saved yet. The current layout is kept,
                // and LayoutLoadedCallback is not called.
                if (storage.FileExists("BriveMex_MainView_Layout.xml"))
                {
                    using (var stream = storage.OpenFile("BriveMex_MainView_Layout.xml", System.IO.FileMode.Open))
                    {
                        DockingLayoutControl.LoadLayout(stream);
                        LayoutLoadedCallback?.Invoke();
                    }
                }
                else { return; }
            }
        }

        private void ViewVariablesCommand_Executed(object parameter)
        {
            string windowTitle = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Variables", "Text", "Muuttujat");
            ScriptVariableManagerViewModel managerVM = new ScriptVariableManagerViewModel(this, CommonServices, ProjectId);
            _dialogService.ShowModalDialog(managerVM, windowTitle, 1024, 768);
            // The static PriceRowProvider.RefreshPricing runs after the dialog closes, whatever
            // the dialog's result.
            PriceRowProvider.RefreshPricing();
        }

        public void OpenItemCatalogueCommand_Execute(object parameter)
        {
            UnitCatalogueIsHidden = !UnitCatalogueIsHidden;
        }

        public void OpenPricingsCommand_Execute(object parameter)
        {
            PricingsTableIsHidden = !PricingsTableIsHidden;
        }

        /// <summary>
        /// After confirmation, deletes every PricingRow of the order shown in the main area, saves
        /// once for all of them, then calls the static PriceRowProvider.RefreshPricing.
        /// </summary>
        private void InitializePricingCommand_Executed(object parameter)
        {
            string confirmationMessage
                = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.ConfirmPricingDelete", "Text", "Haluatko varmasti poistaa kaikki nykyiset hinnoittelurivit?");
            if (UIHelper.ConfirmDelete(_dialogService, confirmationMessage))
            {
                // The order Id comes from SelectedViewModel, not from SelectedItem.
                int orderId = ((OrderMainViewModel)SelectedViewModel).Id;
                using (IDataContext context = _dataContextFactory.GetContext())
                {
                    List<PricingRow> pricingList = context.GetQuery<PricingRow>().Where(x => x.OrderId == orderId).ToList();
                    foreach (PricingRow pricing in pricingList)
                    {
                        context.Delete(pricing);
                    }
                    context.SaveChanges();
                }

                PriceRowProvider.RefreshPricing();
            }
        }

        private void ShowNotImplementedDialog()
        {
            CommonServices.DialogService.ShowErrorDialog("Not Implemented");
        }

        #endregion *** Commands ***

        #endregion *** Properties ***

        #region *** Methods ***

        /// <summary>
        /// True only for an order node that is not a stage root; the parameter is ignored. Example:
        /// the Offers root gives false, and an offer under it gives true.
        /// </summary>
        private bool IsOrderSelected(object parameter)
        {
            if (SelectedItem != null)
            {
                if (SelectedItem.ViewModel is OrderMainViewModel orderVm)
                {
                    if (!orderVm.IsOrderRoot)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// True for stage roots and orders alike; the parameter is ignored.
        /// </summary>
        private bool IsOrderOrOrderRootSelected(object parameter)
        {
            if (SelectedItem != null)
            {
                if (SelectedItem.ViewModel is OrderMainViewModel orderVm)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// An iterator, so every enumeration builds new groups and buttons, yielding Project, State
        /// and Selections in that order. The button variable is reused for each group.
        /// </summary>
        public IEnumerable<global::Telerik.Windows.Controls.RadRibbonGroup> ProjectRibbonGroups
        {
            get
            {
                #region *** Project ***
                var projectGroup = new RadRibbonGroup
                {
                    Header = GetTranslation.Project,
                    VariantsSource = RibbonHelper.Variants
                };
                // Remove project
                var button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Remove", "Header", "Poista"), Icons.Delete, RemoveCommand);
                projectGroup.Items.Add(button);
                // Change number
                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.ChangeNumber", "Header", "Vaihda numeroa"), Icons.Edit, ChangeNumberCommand);
                projectGroup.Items.Add(button);
                yield return projectGroup;
                #endregion

                #region *** State ***
                var stateGroup = new RadRibbonGroup
                {
                    Header = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.State", "Header", "Tila"),
                    VariantsSource = RibbonHelper.Variants
                };
                // Project (order) history
                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.History", "Header", "Historia"), Icons.History, ShowHistoryCommand);
                stateGroup.Items.Add(button);
                // Change state
                button = RibbonHelper.CreateButton((string)GetTranslation.Change, Icons.Edit, ChangeStateCommand);
                stateGroup.Items.Add(button);
                yield return stateGroup;
                #endregion

                #region *** Selections ***
                var selectionsGroup = new RadRibbonGroup
                {
                    Header = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Selections", "Header", "Valikoimat"),
                    VariantsSource = RibbonHelper.Variants
                };
                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Selection", "Header", "Valikoima"), Icons.Catalog, EditSelectionsCommand);
                selectionsGroup.Items.Add(button);
                yield return selectionsGroup;
                #endregion
            }
        }

        /// <summary>
        /// An iterator that yields one Views group, with toggle buttons for the item catalogue and
        /// the pricing table.
        /// </summary>
        public IEnumerable<global::Telerik.Windows.Controls.RadRibbonGroup> ViewsRibbonGroups
        {
            get
            {
                #region *** Views ***
                var viewsGroup = new RadRibbonGroup
                {
                    Header = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Common", "Header", "Yleiset"),
                    VariantsSource = RibbonHelper.Variants
                };
                // Item catalogue
                var button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.ItemCatalogue", "Header", "Kalusteluettelo"), Icons.FurnitureCatalog, OpenItemCatalogueCommand);
                viewsGroup.Items.Add(button);
                // Pricings
                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Pricing", "Text", "Hinnoittelu"), Icons.Euro, OpenPricingsCommand);
                viewsGroup.Items.Add(button);
                yield return viewsGroup;
                #endregion
            }
        }

        /// <summary>
        /// An iterator that yields one Pricing group, with buttons for initializing pricing and
        /// viewing variables.
        /// </summary>
        public IEnumerable<global::Telerik.Windows.Controls.RadRibbonGroup> PricingRibbonGroups
        {
            get
            {
                #region *** Pricing ***
                var ribbonGroup = new RadRibbonGroup
                {
                    Header = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Pricing", "Header", "Hinnoittelu"),
                    VariantsSource = RibbonHelper.Variants
                };
                // Initialize pricing
                var button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.InitializePricing", "Header", "Alusta hinnoittelu"), Icons.Clear, InitializePricingCommand);
                ribbonGroup.Items.Add(button);

                // View variables
                button = RibbonHelper.CreateButton(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Variables", "Header", "Muuttujat"), Icons.Variables, ViewVariablesCommand);
                ribbonGroup.Items.Add(button);
                yield return ribbonGroup;
                #endregion
            }
        }

        /// <summary>
        /// Created through the ribbon service on first access and reused for every later RibbonTabs
        /// request.
        /// </summary>
        private RadRibbonTab ProjectRibbonTab
        {
            get
            {
                if (_projectRibbonTab == null)
                {
                    _projectRibbonTab = CommonServices.RibbonService.CreateTab(this, (string)GetTranslation.Project, ProjectRibbonGroups);
                }

                return _projectRibbonTab;
            }
        }

        /// <summary>
        /// Created once on first access, like ProjectRibbonTab.
        /// </summary>
        private RadRibbonTab ViewsRibbonTab
        {
            get
            {
                if (_viewsRibbonTab == null)
                {
                    _viewsRibbonTab = CommonServices.RibbonService.CreateTab(this, LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Views", "Header", "Näkymät"), ViewsRibbonGroups);
                }

                return _viewsRibbonTab;
            }
        }

        /// <summary>
        /// Created once on first access. CreateDefaultRibbonTabs yields it only while the pricing
        /// table is shown.
        /// </summary>
        private RadRibbonTab PricingRibbonTab
        {
            get
            {
                if (_pricingRibbonTab == null)
                {
                    _pricingRibbonTab = CommonServices.RibbonService.CreateTab(this, LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.Pricing", "Header", "Hinnoittelu"), PricingRibbonGroups);
                }

                return _pricingRibbonTab;
            }
        }

        /// <summary>
        /// Returns null while the backstage is open. Otherwise the ribbon service builds a new
        /// collection from CreateDefaultRibbonTabs each time the getter runs.
        /// </summary>
        public ObservableCollectionEx<RadRibbonTab> RibbonTabs
        {
            get
            {
                if (IsBackStageOpen)
                    return null;

                return CommonServices.RibbonService.CreateRibbonTabs(this, CreateDefaultRibbonTabs);
            }
        }

        /// <summary>
        /// The fixed tabs come first: Project, Views, and Pricing only while the table is shown.
        /// They are followed by the tabs of the selected main-area view model.
        /// </summary>
        private IEnumerable<RadRibbonTab> CreateDefaultRibbonTabs()
        {
            yield return ProjectRibbonTab;
            yield return ViewsRibbonTab;

            if (!PricingsTableIsHidden)
            {
                yield return PricingRibbonTab;
            }

            // Copied to a local so that the null check and the loop use the same instance, even if
            // the selection changes while the iterator is suspended.
            var selectedViewModel = SelectedViewModel;
            if (selectedViewModel != null)
            {
                foreach (var ribbonTab in selectedViewModel.RibbonTabs)
                {
                    yield return ribbonTab;
                }
            }
        }

        private async Task RefreshUI(TreeViewItem item)
        {
            if (item != null)
            {
                if (item.ViewModel is DeliveryMainViewModel dlVM)
                {
                    // Delivery batches are reloaded only while the pricing table is visible, and
                    // this happens before the delivery becomes the selected view model.
                    if (!PricingsTableIsHidden)
                    {
                        await dlVM.DeliveryBatchesViewModel.Refresh(reset: true);
                    }
                    SelectedViewModel = (IMainAreaViewModel)item.ViewModel;
                    HasDocumentHost = item.HasDocumentHost;
                    InvalidateCommands();
                }
                else
                {
                    SelectedViewModel = (IMainAreaViewModel)item.ViewModel;
                    // Other view models that implement IViewModelBaseExtension are reloaded with
                    // reset after being selected. Order view models are excluded from this reload.
                    if (SelectedViewModel is IViewModelBaseExtension && !(SelectedViewModel is OrderMainViewModel))
                    {
                        await ((IViewModelBaseExtension)SelectedViewModel).Refresh(reset: true);
                    }
                    HasDocumentHost = item.HasDocumentHost;
                    InvalidateCommands();
                }
                // Selecting the project node re-raises RibbonTabs.
                if (item.ViewModel is ProjectMainViewModel)
                {
                    OnPropertyChanged(nameof(RibbonTabs));
                }
            }
        }

        /// <summary>
        /// These forward to SelectedPricingViewModel. They give null when no pricing view model is
        /// selected, and ApartmentCount falls back to 0.
        /// </summary>
        public List<UnitsWithQuantity> UnitsWithQuantity => SelectedPricingViewModel?.UnitsWithQuantity;
        // Used by IPricingViewModel Interface

        public List<int> OrderIds => SelectedPricingViewModel?.OrderIds;
        // Used by IPricingViewModel Interface

        public int ApartmentCount => SelectedPricingViewModel?.ApartmentCount ?? 0;
        // Used by IPricingViewModel Interface

        public async Task RefreshPricing(bool forceRefresh = false)
        {
            // Skips the call when a rebuild is already running, and while the table is hidden
            // unless forceRefresh is true. The flag is set before the work starts and cleared in
            // the continuation, so calls made during a rebuild are dropped, not queued.
            if (!_refreshingPricing && (!PricingsTableIsHidden || forceRefresh))
            {
                _refreshingPricing = true;

                // The work runs on the thread pool inside _pricingLock. The continuation runs
                // after the work has finished or faulted.
                await Task.Run(async () =>
                {
                    using (await _pricingLock.WaitAsync())
                    {
                        if (SelectedOrderMainViewModel != null)
                        {
                            // Order mode. The false argument and the callback are handed to the
                            // provider as they stand; the callback wraps the current provider in a
                            // fresh PriceEditorViewModel, which raises PriceEditor's notification.
                            PriceRowProvider provider = new PriceRowProvider(
                                    SelectedPricingViewModel,
                                    _dataContextFactory,
                                    ProjectId,
                                    false,
                                    () => { PriceEditor = new PriceEditorViewModel(PriceEditor.Provider); });

                            // Assigning through PriceProvider disposes the previous provider and
                            // builds the editor. IsBusy stays true until the continuation clears
                            // it.
                            PriceProvider = provider;
                            provider.IsBusy = true;

                            // The designs of the selected order are loaded before the provider is
                            // initialized.
                            await SelectedOrderMainViewModel.OrderDesignsViewModel.LoadDesigns();

                            Dictionary<int, int> designsWithQty;
                            using (IDataContext context = _dataContextFactory.GetContext())
                            {
                                var designs = context.GetQuery<BriveMex.DataModel.Entities.Design>()
                                    .Include(x => x.ApartmentsForDesign)
                                    .ThenInclude(y => y.Apartment);

                                // Maps each design Id to a quantity. A design with IsAutoQuantity
                                // set gets its number of apartment links; any other gets Quantity,
                                // or 0 when Quantity is null. The first entry per Id wins.
                                // Example: an auto design with 3 links maps to 3, and a manual
                                // design with a null Quantity maps to 0.
                                designsWithQty = new Dictionary<int, int>();
                                foreach (var design in designs)
                                {
                                    if (!designsWithQty.ContainsKey(design.Id))
                                    {
                                        if (design.IsAutoQuantity)
                                        {
                                            designsWithQty.Add(design.Id, design.ApartmentsForDesign.Count);
                                        }
                                        else
                                        {
                                            designsWithQty.Add(design.Id, design.Quantity.GetValueOrDefault());
                                        }
                                    }
                                }
                            }

                            // Initialization comes last, after the designs are loaded.
                            provider.Initialize(true);
                        }
                        else if (SelectedDeliveryMainViewModel != null)
                        {
                            // Delivery mode. Designs are loaded for every Active-stage order whose
                            // editor is active, reached through OrderMainViewModels, before the
                            // provider is built.
                            var orderViewModels = OrderMainViewModels.Where(x => x.Stage == OrderStage.Active && x.OrderEditorViewModel.IsActive);

                            foreach (var orderVm in orderViewModels)
                            {
                                await orderVm.OrderDesignsViewModel.LoadDesigns();
                            }

                            PriceProvider = new PriceRowProvider(
                                SelectedPricingViewModel,
                                _dataContextFactory,
                                ProjectId,
                                true,
                                () => { PriceEditor = new PriceEditorViewModel(PriceEditor.Provider); },
                                PricingModeFlags.None,
                                true);
                        }
                        else
                        {
                            // Neither an order nor a delivery is selected, so the old provider is
                            // disposed and the editor cleared.
                            PriceProvider = null;
                        }
                    }

                }).ContinueWith(x =>
                {
                    // Runs on success and on failure. It clears IsBusy on whichever provider is
                    // current, resets the guard flag so later calls run again, and hands the
                    // task's Exception to App.HandleException; that Exception is null on success.
                    if (PriceProvider != null)
                    {
                        PriceProvider.IsBusy = false;
                    }
                    _refreshingPricing = false;
                    App.HandleException(x.Exception);
                });
            }
        }

        #region *** Order copy/clone ***

        /// <summary>
        /// Copies the order row into the database, then clones each of its designs under the new
        /// order. With no newStage the clone keeps the source stage. The names already used in the
        /// target stage are handed to Order.CloneToDatabase.
        /// </summary>
        public Order CloneOrderEntity(OrderMainViewModel vm, OrderStage? newStage = default(OrderStage?))
        {
            CommonUiServices commonServices = vm.CommonServices;
            IDataContextFactory dataContextFactory = commonServices.DataContextFactory;

            if (newStage == null)
                newStage = vm.Entity.Stage;

            var existingOrderNames = OrderMainViewModels.Where(x => x.Stage == newStage).Select(x => x.Name).ToList();
            Order newEntity = Order.CloneToDatabase(_dataContextFactory, vm.Id, newStage, existingOrderNames);

            string matchConfirmationMessage = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.ConfirmScheduleClone", "Text", "Kloonataanko myös aikataulu?");
            bool designMatch = false;
            // The schedule question is asked only when the editor reports IsOrder. Answering Yes
            // passes true to every design clone; otherwise false is passed.
            if (vm.OrderEditorViewModel.IsOrder && commonServices.DialogService.ShowConfirmDialog((string)GetTranslation.ConfirmTransfer, matchConfirmationMessage) == DialogService.Result.Yes)
            {
                designMatch = true;
            }

            using (IDataContext context = dataContextFactory.GetContext())
            {
                foreach (int designId in context.GetQuery<Design>().Where(x => x.OrderId == vm.Id).Select(x => x.Id))
                {
                    Design.CloneToDatabase(_dataContextFactory, designId, newEntity.Id, designMatch);
                }
            }
            return newEntity;
        }

        public void CloneOrderVm(OrderMainViewModel vm, OrderStage? newStage = default(OrderStage?))
        {
            using (_dataContextFactory.GetContext())
            {
                Order clonedOrder = CloneOrderEntity(vm, newStage);

                if (clonedOrder != null)
                {
                    OrderMainViewModel orderVm = new OrderMainViewModel(this, CommonServices, clonedOrder);
                    TreeViewItem orderItem = new TreeViewItem(clonedOrder.Name);
                    // Inactive clones get a struck-through title, the same formatting GetOrders
                    // gives to inactive orders.
                    if (!clonedOrder.IsActive)
                    {
                        orderItem.TextFormat = new ObservableCollectionEx<System.Windows.Documents.Inline>
                        {
                             new System.Windows.Documents.Run(clonedOrder.Name)
                            {
                                TextDecorations = new System.Windows.TextDecorationCollection
                                {
                                    new System.Windows.TextDecoration
                                    {
                                        Location = System.Windows.TextDecorationLocation.Strikethrough
                                    }
                                }
                            }
                        };
                    }
                    orderItem.ViewModel = orderVm;
                    orderItem.HasDocumentHost = true;

                    // Without a stage, the clone becomes a sibling of the selected order. With a
                    // stage, the code climbs to the project node and adds the clone to the root
                    // whose Stage matches. Example: copying an offer forward climbs from the offer
                    // to the Offers root to the project node, then picks the root with the next
                    // stage.
                    if (!newStage.HasValue)
                    {
                        SelectedItem.Parent.Items.Add(orderItem);
                    }
                    else
                    {
                        SelectedItem.Parent.Parent.Items
                            .Where(x => x.ViewModel is OrderMainViewModel)
                            .FirstOrDefault(x => ((OrderMainViewModel)x.ViewModel).Stage == newStage.Value)
                            .Items.Add(orderItem);
                    }
                }
            }
        }

        #endregion *** Order copy/clone ***

        /// <summary>
        /// The load runs on a worker thread and is not awaited, and unlike OpenProject, IsBusy is
        /// not set here.
        /// </summary>
        private void OnNewProjectCreated(int projectId)
        {
            Id = projectId;
            InvalidateCommands();
            IsBackStageOpen = false;

            Task.Run(() => LoadProject(projectId));
        }

        private void OnNewProjectCancelled()
        {
            IsBackStageOpen = false;
        }

        /// <summary>
        /// Id is set and the backstage closed before loading, so commands are invalidated against
        /// the new project first, and IsBusy covers the background load. Calling Collect, then
        /// WaitForPendingFinalizers, then Collect again lets objects left from the previous tree
        /// run their finalizers and then be reclaimed.
        /// </summary>
        public async Task OpenProject(int projectId)
        {
            Id = projectId;
            InvalidateCommands();
            IsBackStageOpen = false;
            IsBusy = true;

            await Task.Run(() => LoadProject(projectId));

            IsBusy = false;

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        private void LoadProject(int projectId)
        {
            // Runs off the UI thread, so every assignment that reaches bound UI state goes through
            // the dispatcher. Errors are logged and shown instead of being rethrown. Project 0 (after
            // a removal) only clears the tree.
            try
            {
                // The tree is replaced first, so a load that fails later leaves an empty tree
                // instead of the previous project.
                Items = new ObservableCollectionEx<TreeViewItem>();

                // The catalogue migration uses its own context and saves before the project is
                // read below.
                if (projectId != 0)
                    UpdateProjectFusionCatalogues(projectId);

                using (IDataContext context = _dataContextFactory.GetContext())
                {
                    Entity = context.GetQuery<Project>().Include(x => x.State).Where(o => o.Id == projectId).FirstOrDefault();
                    if (Entity != null)
                    {
                        // Opening a project stamps its ModifiedDate and saves it.
                        Entity.ModifiedDate = DateTime.Now;
                        context.SaveChanges();
                        TreeViewItem projectTreeViewItem = CreateProjectTreeViewItem(Entity);

                        // The project node is selected before its children are attached.
                        System.Windows.Application.Current.Dispatcher.Invoke(() => SelectedItem = projectTreeViewItem);

                        // Tilaukset
                        OrderMainViewModel ordersVM = new OrderMainViewModel(this, CommonServices, OrderStage.Active)
                        {
                            Stage = OrderStage.Active,
                            IsOrderRoot = true
                        };

                        // Tarjoukset
                        OrderMainViewModel offersVM = new OrderMainViewModel(this, CommonServices, OrderStage.Offer)
                        {
                            Stage = OrderStage.Offer,
                            IsOrderRoot = true
                        };

                        TreeViewItem offersTreeItem = new TreeViewItem((string)GetTranslation.Offers)
                        {
                            ViewModel = offersVM,
                            HasDocumentHost = true,
                            Items = GetOrders(context, OrderStage.Offer, projectId)
                        };

                        TreeViewItem ordersTreeItem = new TreeViewItem((string)GetTranslation.Orders)
                        {
                            ViewModel = ordersVM,
                            HasDocumentHost = true,
                            Items = GetOrders(context, OrderStage.Active, projectId)
                        };

                        // With the ProjectVersion feature, the project node holds pre-offers,
                        // offers, orders and deliveries. Without it, it holds only offers and
                        // orders.
                        projectTreeViewItem.Items =
                            CommonServices.LicenseService.IsFeatureEnabled(Features.ProjectVersion) ? new ObservableCollectionEx<TreeViewItem>
                            {
                                // Esitarjoukset
                                new TreeViewItem((string)GetTranslation.PreOffers)
                                {
                                    ViewModel = new OrderMainViewModel(this, CommonServices, OrderStage.Lead) {Stage = OrderStage.Lead, IsOrderRoot = true},
                                    HasDocumentHost = true,
                                    Items = GetOrders(context, OrderStage.Lead, projectId)
                                },
                                 offersTreeItem,
                                 ordersTreeItem,
                                 new TreeViewItem((string)GetTranslation.Deliveries)
                                 {
                                     ViewModel = new DeliveryMainViewModel(this, CommonServices, Entity.Id),
                                     HasDocumentHost = true
                                 }
                            } :
                            new ObservableCollectionEx<TreeViewItem>
                            {
                                offersTreeItem,
                                ordersTreeItem
                            };

                        Items.Add(projectTreeViewItem);

                        // Keeps the project node's view model and tells it to show its general
                        // view.
                        _currentProjectViewModel = projectTreeViewItem.ViewModel as ProjectMainViewModel;
                        _currentProjectViewModel.IsGeneralViewSelected = true;
                    }
                    else
                    {
                        // No project exists with that Id, which includes Id 0. The selection, the
                        // main area and the tree are cleared on the UI thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            SelectedItem = null;
                            SelectedViewModel = null;
                            Items.Clear();
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and shown but not rethrown, so a caller on a worker thread
                // gets a normal return.
                _log.Error(ex);
                _dialogService.ShowErrorDialog(ex);
            }
        }

        /// <summary>
        /// Loads the project with its style collections, styles, selected values and their colours,
        /// and migrates each distinct style once. All changes are saved together at the end. Single
        /// throws unless exactly one project has this Id.
        /// </summary>
        private void UpdateProjectFusionCatalogues(int projectId)
        {
            using (IDataContext context = _dataContextFactory.GetContext())
            {
                foreach (BriveMex.DataModel.Entities.Style s in context.GetQuery<BriveMex.DataModel.Entities.Project>()
                    .Include(i => i.StyleCollections)
                    .ThenInclude(i => i.Styles)
                    .ThenInclude(i => i.SelectedSelectionValues)
                    .ThenInclude(i => i.SelectedColors)
                    .Where(e => e.Id == projectId).Single().StyleCollections.SelectMany(x => x.Styles).Distinct().ToList())
                {
                    // Find newest Fusion-catalogue
                    // Check for updates
                    UpdateFusionCatalogue(s, context);
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// When a newer catalogue exists, a new Style bound to it takes the old style's place in
        /// the same collection. The old style is detached from that collection, and the new one is
        /// added to the context.
        /// </summary>
        public void UpdateFusionCatalogue(BriveMex.DataModel.Entities.Style style, IDataContext context)
        {
            int? latestCatalogueId = this.CheckUpdatesForFusionCatalogue(style, context);
            if (latestCatalogueId != null)
            {
                BriveMex.DataModel.Entities.Style newStyle = new BriveMex.DataModel.Entities.Style
                {
                    FusionCatalogueId = (int)latestCatalogueId,
                    StyleCollectionId = style.StyleCollectionId,
                    SelectedSelectionValues = new List<SelectedSelectionValue>()
                };
                style.StyleCollection = null;
                style.StyleCollectionId = null;
                context.Add(newStyle);

                // Each selection is mapped through a chain: the old value, its type, the type with
                // the same DltTypeId in the new catalogue, and then that type's value with the
                // same DltEntryId. A missing type or value shows a message naming it and skips
                // that selection.
                foreach (SelectedSelectionValue selectedValue in style.SelectedSelectionValues)
                {
                    SelectionValue control = context.GetQuery<SelectionValue>().FirstOrDefault(x => x.Id == selectedValue.ValueId);
                    SelectionType type = context.GetQuery<SelectionType>().FirstOrDefault(x => x.Id == control.SelectionTypeId);
                    SelectionType newType
                        = context.GetQuery<SelectionType>().FirstOrDefault(x => x.DltTypeId == type.DltTypeId && x.FusionCatalogueId == latestCatalogueId);
                    if (newType == null) { MessageBox.Show(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.MissingFromCatalogue", "Text", "Fusion-luettelon uudesta versiosta ei löytynyt ") + type.Name); continue; };

                    SelectionValue newControl
                        = context.GetQuery<SelectionValue>().Include(x => x.ColorLinks).FirstOrDefault(x => (x.SelectionTypeId == newType.Id) && (x.DltEntryId == control.DltEntryId));
                    if (newControl == null) { MessageBox.Show(LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.MissingFromCatalogue", "Text", "Fusion-luettelon uudesta versiosta ei löytynyt ") + control.Value); continue; };

                    // A selection, with copies of its colour choices, is added to the new style
                    // only when the matched value's Id differs from the old one.
                    if (selectedValue.ValueId != newControl.Id)
                    {
                        SelectedSelectionValue newSelection = new SelectedSelectionValue
                        {
                            Style = newStyle,
                            Value = newControl,
                            SelectedColors = new List<SelectedSelectionValueColor>()
                        };
                        context.Add(newSelection);
                        foreach (SelectedSelectionValueColor selectedColor in selectedValue.SelectedColors)
                        {
                            SelectedSelectionValueColor newSelectedColor = new SelectedSelectionValueColor
                            {
                                SelectedSelectionValue = newSelection,
                                ColorId = selectedColor.ColorId,
                                ColorLinkId = selectedColor.ColorLinkId
                            };
                            context.Add(newSelectedColor);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Looks up the style's current catalogue version and the highest-Id non-archived version
        /// with the same UniqueCatalogueId. Example: if the current version is 12 and versions 12
        /// and 15 are not archived, it returns 15; if 12 is the highest, it returns null. When
        /// every version is archived, latest is null and null is returned, so nothing is migrated.
        /// </summary>
        private int? CheckUpdatesForFusionCatalogue(BriveMex.DataModel.Entities.Style style, IDataContext context)
        {
            var currentCatalogue = context.GetQuery<FusionCatalogueVersion>().FirstOrDefault(x => x.Id == style.FusionCatalogueId);
            var latestCatalogue = context.GetQuery<FusionCatalogueVersion>().Where(x => x.UniqueCatalogueId == currentCatalogue.UniqueCatalogueId && x.IsArchived == false).OrderByDescending(x => x.Id).FirstOrDefault();

            // if there's a newer version available, return its id

            if (currentCatalogue.Id != latestCatalogue?.Id)
            {
                return latestCatalogue?.Id;
            }
            return null;
        }

        /// <summary>
        /// Builds one non-root order node for each order of the given stage in the project, loading
        /// the customer data with it. A null context gives an empty collection.
        /// </summary>
        private ObservableCollectionEx<TreeViewItem> GetOrders(IDataContext context, OrderStage stage, int projectId)
        {
            ObservableCollectionEx<TreeViewItem> returnValue = new ObservableCollectionEx<TreeViewItem>();

            if (context != null)
            {
                var activeOrders
                    = context.GetQuery<Order>().Include(o => o.Customer).Include(o => o.CustomerUnit).Include(o => o.Customer.Units)
                    .Where(o => o.ProjectId == projectId && o.Stage == stage);

                foreach (Order order in activeOrders)
                {
                    OrderMainViewModel vm = new OrderMainViewModel(this, CommonServices, order) { IsOrderRoot = false, Stage = stage };
                    TreeViewItem treeItem = new TreeViewItem(order.Name);
                    if (!order.IsActive)
                    {
                        // The struck-through Run is created on the UI thread through the
                        // dispatcher, because this method runs during the background load.
                        System.Windows.Application.Current.Dispatcher.Invoke(() => treeItem.TextFormat = new ObservableCollectionEx<System.Windows.Documents.Inline>
                             {
                                 new System.Windows.Documents.Run(order.Name)
                                {
                                    TextDecorations = new System.Windows.TextDecorationCollection
                                    {
                                        new System.Windows.TextDecoration
                                        {
                                            Location = System.Windows.TextDecorationLocation.Strikethrough
                                        }
                                    }
                                }
                             }
                        );
                    }
                    treeItem.ViewModel = vm;
                    treeItem.HasDocumentHost = true;
                    returnValue.Add(treeItem);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// The node is passed into its own ProjectMainViewModel, which receives the project Id
        /// rather than the entity.
        /// </summary>
        private TreeViewItem CreateProjectTreeViewItem(Project project)
        {
            TreeViewItem projectNode = new TreeViewItem(project.Name) { HasDocumentHost = true };

            projectNode.ViewModel = new ProjectMainViewModel(this, CommonServices, project.Id, projectNode);

            return projectNode;
        }

        /// <summary>
        /// Returns the Entity already loaded by LoadProject, without querying the context.
        /// </summary>
        protected override Task<Project> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            return Task.FromResult(Entity);
        }

        #endregion *** Methods ***

        #region *** Event handlers ***

        /// <summary>
        /// Forwards RibbonTabs changes from the selected main-area view model. A null property
        /// name, which means all properties changed, is forwarded too.
        /// </summary>
        private void ViewModelBase_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RibbonTabs) || e.PropertyName == null)
                OnPropertyChanged(nameof(RibbonTabs));
        }

        #endregion *** Event handlers ***

        #region *** Private fields ***

        private string _navigationBarHeader;
        private bool _hasDocumentHost;

        private IMainAreaViewModel _selectedViewModel;

        private NewProjectViewModel _newProjectViewModel;
        private OpenProjectViewModel _openProjectViewModel;
        private ReportManagerViewModel _reportManagerViewModel;
        private AboutViewModel _aboutViewModel;
        private SettingsManagerViewModel _settingsManagerViewModel;
        private CustomerManagerViewModel _customerManagerViewModel;

        private object _selectedBackstageItem;
        private bool _isBackStageOpen;
        private bool _isNewProjectDefault;
        private bool _isOpenProjectDefault;
        private bool _isSettingsSelected;
        private bool _isNewProjectSelected;

        /// <summary>
        /// Set by LoadProject to the project node's view model.
        /// </summary>
        private ProjectMainViewModel _currentProjectViewModel;

        /// <summary>
        /// The three ribbon tab fields are filled on first access by their properties and reused
        /// afterwards.
        /// </summary>
        private RadRibbonTab _projectRibbonTab;
        private bool _unitCatalogueIsHidden;
        private bool _pricingsTableIsHidden;
        private PriceEditorViewModel _priceEditor;
        private RadRibbonTab _pricingRibbonTab;

        private UnitCatalogueViewModel _unitCatalogueViewModel;

        private RadRibbonTab _viewsRibbonTab;

        /// <summary>
        /// Guard flag for RefreshPricing. It is true from the start of a rebuild until that
        /// rebuild's continuation runs.
        /// </summary>
        private bool _refreshingPricing;

        #endregion *** Private fields ***
    }
}
