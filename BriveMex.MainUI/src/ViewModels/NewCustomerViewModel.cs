/*
 * Creates a new customer and its units from a dialog, instead of editing an existing customer. It
 * reuses the customer editor's fields and unit list but starts with Id -1, no parent and auto-save
 * off. Units stay in memory until CreateCommand writes the customer, each named unit and the
 * custom fields in one context. The new Id goes to CustomerCreatedCallback, and cancelling calls
 * OperationCancelledCallback.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Linq;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class NewCustomerViewModel : CustomerViewModel
    {

        private bool _userCompany;

        public Action<Int32> CustomerCreatedCallback { get; set; }
        public Action OperationCancelledCallback { get; set; }

        #region Commands
        public DelegateCommand CreateCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        #endregion

        #region Properties
        /// <summary>
        /// Re-checks CreateCommand on every name change, because creation is allowed only with a
        /// non-empty name.
        /// </summary>
        public override string Name
        {
            get { return base.Name; }
            set
            {
                base.Name = value;
                CreateCommand.InvalidateCanExecute();
            }
        }
        #endregion

        public NewCustomerViewModel(CommonUiServices commonServices, bool userCompany) 
            : base(null, commonServices, -1)
        {
            _userCompany = userCompany;
            CustomerUnitViewModels = new ObservableCollectionEx<CustomerUnitViewModel>();

            // With auto-save off and no registered names, nothing is written while the user types.
            // The only write happens in Create_Executed.
            IsAutoSaveEnabled = false;
            AutoSaveProperties.Clear();

            // Commands
            CreateCommand = new DelegateCommand(Create_Executed, Create_CanExecute);
            CancelCommand = new DelegateCommand(Cancel_Executed, Cancel_CanExecute);

            using (var context = _dataContextFactory.GetContext())
            {
                // Loads the custom field definitions for customers in general, since no saved
                // customer exists yet.
                CustomFieldContainer = new CustomFieldValueContainerViewModel(this, CommonServices, ExtendedEntityBase<Customer>.GetCustomFieldContainer(context));
            }
        }

        #region Commands implementation
        private void Create_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var entity = CreateEntity();
                context.Add(entity);
                // Entity is set before the saves, so it refers to the same tracked object that
                // receives its Id.
                Entity = entity;

                foreach (CustomerUnitViewModel item in CustomerUnitViewModels)
                {
                    // Rows without a name are skipped and never saved.
                    if (!string.IsNullOrEmpty(item.Name))
                    {
                        var unit = new CustomerUnit();
                        unit.Name = item.Name;
                        item.AddressViewModel.CopyToEntity(unit.Address);
                        // Linked through the navigation property, because the customer has no Id
                        // until the first save.
                        unit.Customer = entity;

                        context.Add(unit);

                        // Saving for each unit gives the unit a database Id, and on the first pass
                        // the customer too. That Id is written back to the row view model.
                        context.SaveChanges(true);

                        item.Id = unit.Id;
                    }
                }

                context.SaveChanges(true);

                // Runs after the saves so the new customer already has its Id.
                CustomFieldContainer.AddCustomFieldsForNewEntity();

                Id = entity.Id;

                CustomerCreatedCallback?.Invoke(entity.Id);
            }
        }
        public bool Create_CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(Name);
        }
        private Customer CreateEntity()
        {
            Customer entity = new Customer();
            entity.Name = Name;
            entity.UnitName = UnitName;
            entity.IsUserCompany = _userCompany;
            AddressViewModel.CopyToEntity(entity.Address);

            return entity;
        }

        private void Cancel_Executed(object parameter)
        {
            OperationCancelledCallback?.Invoke();
        }
        public bool Cancel_CanExecute(object parameter)
        {
            return true;
        }

        protected override void AddRow_Executed(object parameter)
        {
            // Adds an unsaved row with Id -1. It reaches the database only through
            // Create_Executed.
            CustomerUnitViewModels.Add(new CustomerUnitViewModel(this, CommonServices, -1));
        }
        protected override bool AddRow_CanExecute(object parameter)
        {
            return true;
        }
        protected override void RemoveRow_Executed(object parameter)
        {
            // Removes rows from the list only, since none of them has been saved yet.
            foreach (var cuVM in SelectedUnits.ToList())
            {
                CustomerUnitViewModels.Remove(cuVM);
            }
        }
        protected override bool RemoveRow_CanExecute(object parameter)
        {
            return (SelectedUnit != null);
        }
        #endregion
    }
}
