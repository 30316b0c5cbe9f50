/*
 * Hosts the delivery area of a project, with tabs that switch between the delivery batch manager
 * and the schedule. The view model shown in the main area is not stored: it is read from the
 * content of the selected tab each time it is needed. When the tab changes, notifications for
 * SelectedViewModel and its dependent properties tell the shell to reload the property panels and
 * ribbon tabs. Unit, apartment and order data are passed through from DeliveryBatchesViewModel or
 * the parent MainViewModel, so this class keeps no copy of them.
 */
using Common.UITelerik.Interfaces;
using Common.DataModel.Interfaces;
using Common.UI.Helpers;
using Common.UITelerik.Classes;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class DeliveryMainViewModel : EntityEditorViewModelBase<Project, MainViewModel>, IMainAreaViewModel, IPricingViewModel
    {
        private RadTabItem _selectedTab;
        private int _selectedTabIndex;

        public DeliveryBatchManagerViewModel DeliveryBatchesViewModel { get; set; }
        public ScheduleViewModel ScheduleViewModel { get; set; }

        public DeliveryBatchManagerViewModel SelectedDeliveryBatchesViewModel
        {
            get => SelectedViewModel as DeliveryBatchManagerViewModel;
        }

        /// <summary>
        /// The getter marshals to the UI dispatcher because it reads a WPF control's nested Content
        /// (tab item, then its inner ContentControl); it returns null when no tab is selected or a
        /// level has no content. The setter ignores its value and only raises the change
        /// notification.
        /// </summary>
        public IMainAreaViewModel SelectedViewModel
        {
            get
            {
                IMainAreaViewModel result = null;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    result = (IMainAreaViewModel)((ContentControl)((ContentControl)SelectedTab)?.Content)?.Content;
                });

                return result;
            }
            set => OnPropertyChanged(nameof(SelectedViewModel));
        }

        public IEnumerable<IViewModelBaseExtension> PropertyViewModels { get => SelectedViewModel?.PropertyViewModels; set => OnPropertyChanged(nameof(PropertyViewModels)); }
        /// <summary>
        /// Reading this property has a side effect: the last ribbon tab of the selected view model
        /// is marked as selected. With no selected view model it returns a new empty list.
        /// </summary>
        public IEnumerable<RadRibbonTab> RibbonTabs
        {
            get
            {
                if (SelectedViewModel != null)
                {
                    if (SelectedViewModel.RibbonTabs.Count() > 0)
                    {
                        SelectedViewModel.RibbonTabs.Last().IsSelected = true;
                    }
                    return SelectedViewModel.RibbonTabs;
                }
                return new List<RadRibbonTab>();
            }
        }

        public RadTabItem SelectedTab
        {
            get => _selectedTab;
            set
            {
                var oldVal = _selectedTab;
                _selectedTab = value;
                OnPropertyChanged(nameof(SelectedTab));

                // SelectedViewModel is re-announced only when the tab identity changes by Name.
                // For example, null to a tab raises it, tab "A" to tab "B" raises it, and
                // reselecting a tab with the same name does not.
                if (oldVal == null ? value != null : oldVal.Name != value?.Name)
                {
                    OnPropertyChanged(nameof(SelectedViewModel));
                }
            }
        }

        public int SelectedTabIndex { get => _selectedTabIndex; set { _selectedTabIndex = value; OnPropertyChanged(nameof(SelectedTabIndex)); } }

        /// <summary>
        /// These pass-throughs require DeliveryBatchesViewModel to be set, which the constructor
        /// does before anything else.
        /// </summary>
        public List<Unit> AllUnits => DeliveryBatchesViewModel.AllUnits;
        public List<UnitsWithQuantity> UnitsWithQuantity => DeliveryBatchesViewModel.AllUnitsWithQuantity;
        public List<Unit> SelectedUnits => SelectedDeliveryBatchesViewModel != null ? SelectedDeliveryBatchesViewModel.SelectedUnits : new List<Unit>();
        public List<ApartmentDesign> AllApartments => DeliveryBatchesViewModel.AllApartments;
        /// <summary>
        /// An order counts as valid only if it is at the Contract stage and its editor is active;
        /// each call filters the parent's current list again.
        /// </summary>
        public List<OrderMainViewModel> AllValidOrderViewModels => ParentViewModel.OrderMainViewModels.Where(x => x.Stage == OrderStage.Contract && x.OrderEditorViewModel.IsActive).ToList();
        public List<DesignViewModel> AllValidDesignViewModels => AllValidOrderViewModels.SelectMany(x => x.OrderDesignsViewModel.Items).ToList();
        public List<int> OrderIds => AllApartments.Select(x => x.Design.OrderId).Distinct().ToList();
        /// <summary>
        /// Apartments are counted by distinct ApartmentId, so two designs on the same apartment
        /// count as one.
        /// </summary>
        public int ApartmentCount => AllApartments.Select(x => x.ApartmentId).Distinct().Count();
        public int ProjectId => ParentViewModel.ProjectId;

        public DeliveryMainViewModel(MainViewModel parent, CommonUiServices commonServices, int projectId) : base(parent, commonServices, projectId)
        {
            DeliveryBatchesViewModel = new DeliveryBatchManagerViewModel(this, commonServices);
            ScheduleViewModel = new ScheduleViewModel(this, commonServices);
            SelectedTabIndex = 0;
            // Both notifications are raised explicitly because SelectedTabIndex alone does not go
            // through the SelectedTab setter.
            OnPropertyChanged(nameof(SelectedTab));
            OnPropertyChanged(nameof(SelectedViewModel));
            // SelectedViewModel is passed first, followed by the two properties whose values are
            // taken from it.
            AddPropertyChain(nameof(SelectedViewModel), nameof(PropertyViewModels), nameof(RibbonTabs));
            PropertyChanged += DeliveryMainViewModel_PropertyChanged;
        }

        /// <summary>
        /// No data is loaded here. Each refresh only re-announces RibbonTabs and returns the
        /// current entity unchanged.
        /// </summary>
        protected override Task<Project> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            OnPropertyChanged(nameof(RibbonTabs));

            return Task.FromResult(Entity);
        }

        /// <summary>
        /// Forwards SelectedUnits changes to the parent, so the parent's own SelectedUnits
        /// notification follows this view model's selection.
        /// </summary>
        private void DeliveryMainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedUnits))
            {
                ParentViewModel.OnPropertyChanged(nameof(ParentViewModel.SelectedUnits));
            }
        }
    }
}
