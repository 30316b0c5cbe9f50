/*
 * Edits one order: its name, number, site, flags, stage and customer unit, plus its custom field
 * values. ViewModelFromEntity loads the order with its customer and customer unit into the bound
 * properties, and EntityFromViewModel copies the edited values back onto the tracked row, with the
 * listed properties saved automatically. The stage choices and the visibility of units depend on
 * whether the ProjectVersion licence feature is enabled. Apartment and design totals come from a
 * separate background load started by PreLoadData. Clearing the customer unit bypasses autosave
 * and writes to the database at once.
 */
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using BriveMex.DataModel.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Specialized;
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using Common.UITelerik.Dialogs;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using ZALRIRO.Common.Utils;

namespace BriveMex.MainUI.ViewModels
{
    public class OrderEditorViewModel : EntityEditorViewModelBase<Order>, IPropertiesPanelViewModel, IMainAreaViewModel
    {
        #region Members
        private string _propertiesPanelHeader;

        private string _name;
        private string _site;
        private string _siteNumber;
        private long _number;
        private long _apartmentsTotal;
        private long _uniqueDesignsTotal;
        private string _deliveredText;
        private CustomerViewModel _customer;
        private int _customerUnitId;
        private CustomerUnitViewModel _customerUnit;
        private ObservableCollectionEx<KeyValueViewModel<string, OrderStage>> _stages;
        private KeyValueViewModel<string, OrderStage> _selectedStage;
        private bool _isExtraOrder;
        private bool _isActive;

        private CustomFieldValueContainerViewModel _customFieldContainer;

        private bool _unitsVisible;
        #endregion

        #region Properties

        public DelegateCommand ClearCustomerUnitCommand { get; private set; }

        public Action DesignSelectionChangedCallback { get; }

        public string PropertiesPanelHeader
        {
            get { return _propertiesPanelHeader; }
            set
            {
                // Raises a notification only on a real change, unlike most setters here.
                if (_propertiesPanelHeader != value)
                {
                    _propertiesPanelHeader = value;
                    OnPropertyChanged("PropertiesPanelHeader");
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public long Number
        {
            get { return _number; }
            set { _number = value; OnPropertyChanged("Number"); }
        }

        public long ApartmentsTotal
        {
            get { return _apartmentsTotal; }
            set { _apartmentsTotal = value; OnPropertyChanged("ApartmentsTotal"); }
        }

        public long UniqueDesignsTotal
        {
            get { return _uniqueDesignsTotal; }
            set { _uniqueDesignsTotal = value; OnPropertyChanged("UniqueDesignsTotal"); }
        }

        public string DeliveredText
        {
            get { return _deliveredText; }
            set { _deliveredText = value; OnPropertyChanged("DeliveredText"); }
        }

        public CustomerViewModel CustomerVM
        {
            get { return _customer; }
            set { _customer = value; OnPropertyChanged("CustomerVM"); }
        }

        public CustomerUnitViewModel CustomerUnit
        {
            get { return _customerUnit; }
            set 
            {
                // A null value is ignored, so the field keeps its unit while a change is still
                // raised; clearing therefore has to null _customerUnit directly, as the refresh
                // and clear command do.
                if (value != null)
                {
                    _customerUnit = value;
                }                
                OnPropertyChanged("CustomerUnit"); 
            }
        }

        public int CustomerUnitId
        {
            get { return _customerUnitId; }
            set
            {
                _customerUnitId = value;
                OnPropertyChanged("CustomerUnitId");
            }
        }

        public ObservableCollectionEx<KeyValueViewModel<string, OrderStage>> Stages
        {
            get { return _stages; }
            set
            {
                _stages = value;
                OnPropertyChanged("Stages");
            }
        }

        public KeyValueViewModel<string, OrderStage> SelectedStage
        {
            get { return _selectedStage; }
            set
            {
                _selectedStage = value;
                OnPropertyChanged("SelectedStage");
				// IsOrder is derived from the selected stage, so it is notified here as well.
				OnPropertyChanged("IsOrder");
            }
        }

        public string Site
        {
            get { return _site; }
            set
            {
                _site = value;
                OnPropertyChanged("Site");
            }
        }

        public string SiteNumber
        {
            get { return _siteNumber; }
            set
            {
                _siteNumber = value;
                OnPropertyChanged("SiteNumber");
            }
        }

        public IEnumerable<IViewModelBaseExtension> PropertyViewModels
        {
            get
            {
                // The properties panel shows only this view model.
                yield return this;
            }
        }

        /// <summary>
        /// Contributes no ribbon tabs.
        /// </summary>
        public IEnumerable<RadRibbonTab> RibbonTabs { get { yield break; } }
        #endregion
        public OrderEditorViewModel(IEntityEditorViewModelBase parent, CommonUiServices commonServices, int projectId, Order order)
            : base(parent, commonServices, order)
        {
            // Units and the Version stage are both shown only when the ProjectVersion feature is
            // licensed.
            UnitsVisible = CommonServices.LicenseService.IsFeatureEnabled(Features.ProjectVersion);

            Name = order.Name;
            IsActive = order.IsActive;
            PropertiesPanelHeader = "Version propertyt";
            AutoSaveProperties.AddRange(new[]
            {
                "Name",
                "CustomerUnit",
                "Site",
                "SiteNumber",
                "IsExtraOrder",
                "IsActive",
            });

            // Stage order is Version (if licensed), Offer, Order; without the licence the list has
            // two entries.
            var stageList = new List<KeyValueViewModel<string, OrderStage>>();
            if (CommonServices.LicenseService.IsFeatureEnabled(Features.ProjectVersion))
            {
                stageList.Add(new KeyValueViewModel<string, OrderStage>(this, CommonServices, OrderStage.Version.AsString(), OrderStage.Version));
            }
            stageList.Add(new KeyValueViewModel<string, OrderStage>(this, CommonServices, OrderStage.Offer.AsString(), OrderStage.Offer));
            stageList.Add(new KeyValueViewModel<string, OrderStage>(this, CommonServices, OrderStage.Order.AsString(), OrderStage.Order));

            Stages = new ObservableCollectionEx<KeyValueViewModel<string, OrderStage>>(stageList);

            IsAutoInvalidateEnabled = true;
            IsAutoSaveEnabled = true;

            ClearCustomerUnitCommand = new DelegateCommand(ClearCustomerUnit_Executed, ClearCustomerUnit_CanExecute);

            using (var context = _dataContextFactory.GetContext())
            {
                // Custom fields are read in a short-lived context here and read again on every
                // refresh.
                CustomFieldContainer = new CustomFieldValueContainerViewModel(this, CommonServices, order.GetCustomFields(context));
            }

            Commands.AddRange(new[]
            {
                ClearCustomerUnitCommand,
            });

            InvalidateParent = true;
        }

        protected override Order EntityFromViewModel(IDataContext context)
        {
            var order = context.GetQuery<Order>().FirstOrDefault(o => o.Id == Id);
            if (order != null)
            {
                order.Name = Name;                
                order.Number = Number;
                order.Site = Site;
                order.SiteNumber = SiteNumber;
                order.IsExtraOrder = IsExtraOrder;
                order.IsActive = IsActive;

                // A missing unit writes null, which detaches the order from any customer unit.
                if (CustomerUnit != null)
                {
                    order.CustomerUnitId = CustomerUnit.Id;
                } else
                {
                    order.CustomerUnitId = null;
                }
            }
            return order;
        }

        protected override async Task<Order> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            var order = context.GetQuery<Order>()
                .Include(x => x.Customer)
                .ThenInclude(c => c.Units)                
                .Include(x => x.CustomerUnit)
                .Where(o => o.Id == Id)
                .FirstOrDefault();

            if (order != null)
            {
                Id = order.Id;
                // If the stored stage is not in the list, for example Version when the feature is
                // unlicensed, SelectedStage becomes null and IsOrder is false.
                SelectedStage = Stages.FirstOrDefault(x => x.Value == order.Stage);
                Name = order.Name;
                Number = order.Number;
                Site = order.Site;
                SiteNumber = order.SiteNumber;                
                IsActive = order.IsActive;
                IsExtraOrder = order.IsExtraOrder;

                CustomerVM = new CustomerViewModel(this, CommonServices, order.Customer.Id);
                // The customer view model is awaited so that its data is loaded before this
                // refresh completes.
                await CustomerVM.Refresh(false, false);

                if (order.CustomerUnit != null)
                {
                    CustomerUnitId = order.CustomerUnit.Id;
                    CustomerUnit = new CustomerUnitViewModel(this, CommonServices, order.CustomerUnit);
                }
                else
                {
                    // The field is cleared directly because the CustomerUnit setter ignores null;
                    // the setter call that follows only raises the notification.
                    _customerUnit = null;
                    CustomerUnit = null;
                    CustomerUnitId = 0;
                }

                CustomFieldContainer = new CustomFieldValueContainerViewModel(this, CommonServices, order.GetCustomFields(context));
            }

            return order;
        }
        private void LoadData()
        {
            try
            {
                // A negative id is returned before IsBusy is set, so the busy state is left
                // untouched.
                if (Id < 0)
                {
                    return;
                }

                IsBusy = true;
                using (var context = _dataContextFactory.GetContext())
                {
                    // The query stays lazy and is run twice, once per count, both inside the open
                    // context.
                    var designs = context.GetQuery<Design>()
                    .Include(x => x.RomFile)
                    .Include(x => x.ApartmentsForDesign)
                    .ThenInclude(y => y.Apartment)
                    .Where(o => o.OrderId == Id);

                    // Counts the distinct design–apartment link entries gathered from all designs
                    // of the order.
                    ApartmentsTotal = designs.SelectMany(o => o.ApartmentsForDesign).Distinct().Count();
                    // Counts the designs whose OrderId equals this order's id.
                    UniqueDesignsTotal = designs.Count();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, and IsBusy is still reset below.
                _log.Error(e);
            }
            IsBusy = false;
        }

        internal void PreLoadData()
        {
            // Runs LoadData on the thread pool and discards the task; failures are handled by
            // LoadData's own catch.
            _ = Task.Run(LoadData);
        }
        private void SelectedDesigns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add, Remove and Reset can change how many designs are selected; Move and
            // Replace are ignored.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
            {
                OnPropertyChanged("IsMultipleDesignsSelected");
                DesignSelectionChangedCallback?.Invoke();
            }
        }

        private void ClearCustomerUnit_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                // CustomerUnit is included so that setting the navigation to null is tracked as a
                // removed relationship when the changes are saved.
                var order = context
                    .GetQuery<Order>()
                    .Where(o => o.Id == Id)
                    .Include("CustomerUnit")
                    .FirstOrDefault();

                if (order != null)
                {
                    order.CustomerUnit = null;
                    // Saves at once instead of waiting for autosave.
                    context.SaveChanges();
                    // The field is cleared directly because the CustomerUnit setter ignores null.
                    _customerUnit = null;
                    OnPropertyChanged("CustomerUnit");
                    CustomerUnitId = 0;
                }

            }
        }
        /// <summary>
        /// Enabled only while a customer unit is set.
        /// </summary>
        public bool ClearCustomerUnit_CanExecute(object parameter)
        {
            return CustomerUnit != null;
        }
               
		#region IActivatable
        public bool IsExtraOrder
        {
            get { return _isExtraOrder; }
            set { _isExtraOrder = value; OnPropertyChanged("IsExtraOrder"); }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; OnPropertyChanged("IsActive"); }
        }

        public bool IsActiveConfirmModify
        {
            get
            {
                return IsActive;
            }
            set
            {
                // The dialog appears only when the value actually changes. If the user declines,
                // IsActive keeps its previous value and no notification is raised.
                if (IsActive != value && _dialogService.ShowConfirmDialog(GetTranslation.ConfirmModifyHeader, GetTranslation.ConfirmModify) == DialogService.Result.Yes)
                {
                    IsActive = value;
                    OnPropertyChanged("IsActiveConfirmModify");
                    OnPropertyChanged("IsActive");
                }
            }
        }
        #endregion

        #region Is

        public bool IsOrder
        {
            get { return SelectedStage?.Value == OrderStage.Order; }
        }

        #endregion

        #region CustomFields

        public CustomFieldValueContainerViewModel CustomFieldContainer
        {
            get { return _customFieldContainer; }
            set
            {
                _customFieldContainer = value;
                OnPropertyChanged("CustomFieldContainer");
                OnPropertyChanged("CustomFieldsVisible");
            }
        }

        /// <summary>
        /// True only when a container exists and holds at least one field; the CustomFieldContainer
        /// setter raises this name too, so the binding updates.
        /// </summary>
        public bool CustomFieldsVisible => _customFieldContainer != null && _customFieldContainer.CustomFields.Count > 0;

        #endregion

        public bool UnitsVisible
        {
            get { return _unitsVisible; }
            set
            {
                _unitsVisible = value;
                OnPropertyChanged("UnitsVisible");
            }
        }
    }
}
