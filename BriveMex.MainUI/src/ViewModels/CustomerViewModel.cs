/*
 * Edits one customer: its name, unit label, address, custom fields and list of units, plus counts
 * of its orders and users. Refresh loads the customer with its units, orders and users, and turns
 * each unit into a CustomerUnitViewModel. Saving writes back only the name, unit label and
 * address. AddRowCommand and RemoveRowCommand add and remove units directly in the database, and
 * whether removal is enabled follows the SelectedUnits collection. CloseDialogCommand only hands
 * control to DialogClosedCallback.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using Microsoft.EntityFrameworkCore;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class CustomerViewModel : EntityEditorViewModelBase<Customer, IViewModelBaseExtension>
    {
        private string _name;
        private string _unitName;
        private CustomFieldValueContainerViewModel _customFieldContainer;
        private AddressViewModel _addressViewModel;
        private ObservableCollectionEx<CustomerUnitViewModel> _customerUnitViewModels;
        private ObservableCollectionEx<CustomerUnitViewModel> _selectedUnits;
        private bool _unitsVisible;

        /// <summary>
        /// Set by whoever shows the dialog. CloseDialog_Executed invokes it and does nothing when
        /// it is null.
        /// </summary>
        public Action DialogClosedCallback { get; set; }

        public DelegateCommand AddRowCommand { get; private set; }
        public DelegateCommand RemoveRowCommand { get; private set; }
        public DelegateCommand CloseDialogCommand { get; private set; }

        #region Properties
        public virtual string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        public string UnitName
        {
            get { return _unitName; }
            set
            {
                _unitName = value;
                OnPropertyChanged(nameof(UnitName));
            }
        }
        public AddressViewModel AddressViewModel
        {
            get { return _addressViewModel; }
            set
            {
                _addressViewModel = value;
                OnPropertyChanged(nameof(AddressViewModel));
                if (value != null)
                {
                    value.PropertyChanged += AddressViewModel_PropertyChanged;
                }
            }
        }
        public ObservableCollectionEx<CustomerUnitViewModel> CustomerUnitViewModels
        {
            get { return _customerUnitViewModels; }
            set
            {
                _customerUnitViewModels = value;
                OnPropertyChanged(nameof(CustomerUnitViewModels));
            }
        }
        /// <summary>
        /// Created on first read and hooked so that every change to the selection re-evaluates
        /// RemoveRowCommand. A collection assigned through the setter is hooked the same way.
        /// </summary>
        public ObservableCollectionEx<CustomerUnitViewModel> SelectedUnits
        {
            get
            {
                if (_selectedUnits == null)
                {
                    _selectedUnits = new ObservableCollectionEx<CustomerUnitViewModel>();
                    _selectedUnits.CollectionChanged += SelectedUnits_CollectionChanged;
                }
                return _selectedUnits;
            }
            set
            {
                _selectedUnits = value;
                OnPropertyChanged(nameof(SelectedUnits));
                value.CollectionChanged += SelectedUnits_CollectionChanged;
            }
        }
        /// <summary>
        /// Yields a unit only when exactly one is selected. With two or more selected it is null,
        /// the same as with none.
        /// </summary>
        public CustomerUnitViewModel SelectedUnit
        {
            get
            {
                if (SelectedUnits != null && SelectedUnits.Count() == 1)
                {
                    return SelectedUnits.First();
                }
                return null;
            }
        }
        public bool UnitsVisible
        {
            get { return _unitsVisible; }
            set 
            {
                _unitsVisible = value;
                OnPropertyChanged(nameof(UnitsVisible));
            }
        }
        public CustomFieldValueContainerViewModel CustomFieldContainer
        {
            get { return _customFieldContainer; }
            set
            {
                _customFieldContainer = value;
                OnPropertyChanged(nameof(CustomFieldContainer));
                OnPropertyChanged(nameof(CustomFieldsVisible));
            }
        }
        /// <summary>
        /// True only when a container exists and holds at least one field. The CustomFieldContainer
        /// setter raises this name too, because this property has no field of its own.
        /// </summary>
        public bool CustomFieldsVisible
        {
            get { return _customFieldContainer != null && _customFieldContainer.CustomFields.Count > 0; }
        }

        public int OrderCount { get; private set; }
        public int UserCount { get; private set; }
        #endregion

        public CustomerViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, int customerId) 
            : base(parent, commonServices, customerId)
        {
            // Units are shown only when the license service reports the feature as enabled.
            UnitsVisible = CommonServices.LicenseService.IsFeatureEnabled(Features.ProjectVersion);

            // These are the notifications listed for auto-save. AddressViewModel covers every
            // address field because AddressViewModel_PropertyChanged re-raises their changes under
            // that name.
            AutoSaveProperties.Add(nameof(Name));
            AutoSaveProperties.Add(nameof(UnitName));
            AutoSaveProperties.Add(nameof(AddressViewModel));

            AddressViewModel = new AddressViewModel(parent, commonServices);
            CustomerUnitViewModels = new ObservableCollectionEx<CustomerUnitViewModel>();

            AddRowCommand = new DelegateCommand(AddRow_Executed, AddRow_CanExecute);
            RemoveRowCommand = new DelegateCommand(RemoveRow_Executed, RemoveRow_CanExecute);
            CloseDialogCommand = new DelegateCommand(CloseDialog_Executed, CloseDialog_CanExecute);

            // Turned on last, after the address view model, the unit list and the commands exist.
            IsAutoSaveEnabled = true;
        }

        protected override Customer EntityFromViewModel(IDataContext context)
        {
            // Returns null when no customer has this Id. Only the name, unit label and address are
            // copied onto the loaded entity.
            var entity = context.GetQuery<Customer>().Include(o => o.Units).Where(o => o.Id == Id).FirstOrDefault();
            if (entity != null)
            {
                entity.Name = Name;
                entity.UnitName = UnitName;
                AddressViewModel.CopyToEntity(entity.Address);
            }
            return entity;
        }

        protected override Task<Customer> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            // Orders and Users are loaded only so they can be counted below.
            var customer = context.GetQuery<Customer>()
                .Include(o => o.Units)
                .Include(o => o.Orders).Include(o => o.Users)
                .Where(o => o.Id == Id).FirstOrDefault();
            if (customer != null)
            {
                Name = customer.Name;
                UnitName = customer.UnitName;

                AddressViewModel.CopyFromEntity(customer.Address);

                OrderCount = customer.Orders.Count();
                UserCount = customer.Users.Count();

                // Units list
                CustomerUnitViewModels.Clear();
                // The list is rebuilt from scratch on each refresh, so unit view models from an
                // earlier load are dropped.
                if (customer.Units != null)
                {
                    foreach (CustomerUnit entity in customer.Units)
                    {
                        // The entity constructor of CustomerUnitViewModel copies the fields with
                        // auto-save off, so building the list does not count as editing units.
                        var viewModel = new CustomerUnitViewModel(this, base.CommonServices, entity);
                        CustomerUnitViewModels.Add(viewModel);
                    }
                }

                // Rebuilt on each refresh from the loaded customer's custom fields, and the setter
                // also re-raises CustomFieldsVisible.
                CustomFieldContainer = new CustomFieldValueContainerViewModel(this, CommonServices, customer.GetCustomFields(context));
            }
            return Task.FromResult(customer);
        }

        private void AddressViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(AddressViewModel));
        }

        private void SelectedUnits_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RemoveRowCommand.InvalidateCanExecute();
        }

        #region Commands
        /// <summary>
        /// The new unit is saved at once so it gets an Id before its view model is built. The view
        /// model then takes that Id and the unit's empty fields.
        /// </summary>
        protected virtual void AddRow_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var unit = new CustomerUnit();
                unit.CustomerId = Id;
                context.Add(unit);

                context.SaveChanges(true);

                var viewModel = new CustomerUnitViewModel(this, CommonServices, unit);
                CustomerUnitViewModels.Add(viewModel);
            }
        }
        protected virtual bool AddRow_CanExecute(object parameter)
        {
            return true;
        }

        protected virtual void RemoveRow_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                // Loops over a copy of the selection so changes to SelectedUnits while rows are
                // removed do not disturb the loop.
                foreach (var cuVM in SelectedUnits.ToList())
                {
                    if (cuVM != null)
                    {
                        // Orders are loaded with the unit so their link to it can be cleared
                        // before the single save at the end.
                        var cu = context.GetQuery<CustomerUnit>().Where(o => o.Id == cuVM.Id).Include(o => o.Orders).FirstOrDefault();
                        if (cu != null)
                        {
                            context.Delete(cu);
                            // Each order remains, but points to no unit once its CustomerUnitId is
                            // null.
                            foreach (var orderItem in cu.Orders)
                            {
                                orderItem.CustomerUnitId = null;
                            }
                        }
                        // The row leaves the list even when its unit was not found in the
                        // database.
                        CustomerUnitViewModels.Remove(cuVM);
                    }
                }
                context.SaveChanges(true);
            }
        }
        protected virtual bool RemoveRow_CanExecute(object parameter)
        {
            // Enabled only for a single selection (see SelectedUnit), although the execute method
            // handles every selected row.
            return (SelectedUnit != null);
        }

        protected virtual void CloseDialog_Executed(object parameter)
        {
            DialogClosedCallback?.Invoke();
        }
        protected virtual bool CloseDialog_CanExecute(object parameter)
        {
            return true;
        }
        #endregion
    }
}
