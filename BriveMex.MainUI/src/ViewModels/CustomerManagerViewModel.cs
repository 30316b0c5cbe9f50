/*
 * Lists customers, or the user's own companies when the flag is set, and lets the user add, edit
 * and delete them through modal dialogs. The constructors build three commands and one tab of
 * actions; the three-argument constructor runs the two-argument one first and then retitles the
 * tab. Adding opens a NewCustomerViewModel dialog and, when it succeeds, loads the new record into
 * the list. Editing shows the selected item as its own dialog. Deleting asks for confirmation,
 * then removes the database row and the list entry, but only when the customer has no orders and
 * no users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Common.Licensing;
using Common.UI.Collections;
using Common.UI.Helpers;
using Common.UI.MVVM;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Common.Utils;
using Common.Utils.Misc;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.ViewModels
{
    public class CustomerManagerViewModel : SearchCustomerViewModel, ISettingsView
    {
        public string Group { get; } = (string)GetTranslation.General;

        public System.Uri Image { get; } = Icons.CompanySmall;

        public DelegateCommand AddCustomerCommand { get; private set; }

        public DelegateCommand EditCustomerCommand { get; private set; }

        public override DelegateCommand DeleteItemsCommand { get; }

        #region Properties

        private CustomFieldContainer _customFields;
        #endregion

        /// <summary>
        /// Chains to the two-argument constructor first, so commands, actions and custom fields
        /// already exist when UserCompanies is assigned here.
        /// </summary>
        public CustomerManagerViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, bool userCompanies) : this(parent, commonServices)
        {
            base.UserCompanies = userCompanies;

            if (UserCompanies == true)
            {
                this.Text = GetTranslation.UserCompanies;
                // The other constructor titled the actions before UserCompanies was known.
                this.UserActionTab = new UserActionTab(GetTranslation.UserCompanies, new UserActionGroup(GetTranslation.UserCompanies, UserActionTab[0].ToArray()));
                // Sets the edit handler as CustomerSelectedCallback, so that callback opens the
                // same dialog as the Edit action.
                this.CustomerSelectedCallback = EditCustomer_Executed;
            }
        }

        public CustomerManagerViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) :
            base(parent, commonServices)
        {
            this.AddCustomerCommand = new DelegateCommand(AddCustomer_Executed, AddCustomer_CanExecute);
            this.EditCustomerCommand = new DelegateCommand(EditCustomer_Executed, EditCustomer_CanExecute);
            this.DeleteItemsCommand = new DelegateCommand(DeleteCustomer_Executed, DeleteCustomer_CanExecute);
            // Adds the three commands to the inherited Commands list, next to any already there.
            this.Commands.AddRange(new DelegateCommand[] { AddCustomerCommand, EditCustomerCommand, DeleteItemsCommand });

            // On the three-argument path this runs before UserCompanies is assigned, so the title
            // chosen here is later replaced.
            var translation = UserCompanies ? GetTranslation.UserCompanies : GetTranslation.Customers;
          
            UserAction addNewAction = new UserAction(GetTranslation.Add, Icons.AddNew, AddCustomerCommand);
            UserAction editAction = new UserAction(GetTranslation.Edit, Icons.Edit, EditCustomerCommand);
            UserAction deleteAction = new UserAction(GetTranslation.Delete, Icons.Delete, DeleteItemsCommand);

            this.UserActionTab = new UserActionTab(translation, new UserActionGroup(translation, addNewAction, editAction, deleteAction));

            // The context lives only while CustomFieldContainer reads the Customer field
            // definitions. Raising CustomColumns afterwards lets bindings re-read the columns once
            // the fields are loaded.
            using (var context = _dataContextFactory.GetContext(false))
            {
                _customFields = new CustomFieldContainer(typeof(Customer), context);

                OnPropertyChanged(nameof(CustomColumns));
            }
        }

        #region Commands

        /// <summary>
        /// This is an async void command handler. The new row is added only after Refresh has
        /// loaded it, using the id the dialog produced.
        /// </summary>
        private async void AddCustomer_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext(false))
            {
                NewCustomerViewModel vm = new NewCustomerViewModel(CommonServices, UserCompanies);
                // The dialog starts with an empty unit selection.
                vm.SelectedUnits = new ObservableCollectionEx<CustomerUnitViewModel>();

                bool? dialogResult = _dialogService.ShowModalDialog(vm);

                // ShowModalDialog returns a nullable bool. Only an explicit true adds a row, so
                // both cancel and null leave the list unchanged.
                if (dialogResult == true)
                {
                    var customer = new CustomerViewModel(this, CommonServices, vm.Id);
                    await customer.Refresh(false, false, null, false, true);

                    this.Items.Add(customer);
                }
            }
        }
        /// <summary>
        /// Adding has no precondition, so the Add action is always enabled.
        /// </summary>
        public bool AddCustomer_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Public so it can also serve as the selection callback. The dialog is the selected view
        /// model itself, so edits land on the object already in the list.
        /// </summary>
        public void EditCustomer_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext(false))
            {
                _dialogService.ShowModalDialog(SelectedItem);
            }
        }
        /// <summary>
        /// Edit and delete are enabled only while a row is selected.
        /// </summary>
        public bool EditCustomer_CanExecute(object parameter)
        {
            return SelectedItem != null;
        }

        /// <summary>
        /// Deletion is refused when the selected row counts any orders or users. Otherwise the user
        /// confirms, the row is looked up by Id in a fresh context, deleted and saved.
        /// </summary>
        private void DeleteCustomer_Executed(object parameter)
        {
            if (SelectedItem != null)
            {
                if (SelectedItem.OrderCount == 0 && SelectedItem.UserCount == 0)
                {
                    // Translate takes a key, a property name and fallback text. The fallback has a
                    // {0} slot, which is filled with the customer name.
                    string s = string.Format(Tomers.WPF.Localization.LanguageDictionary.Current.Translate("Loc.BriveMex.Common.Text.ConfirmCustomerDelete", "Text", "Haluatko varmasti poistaa asiakkaan \"{0}\"?"), SelectedItem.Name);

                    if (UIHelper.ConfirmDelete(_dialogService, s))
                    {
                        using (var context = _dataContextFactory.GetContext(false))
                        {
                            var db_cust = context.GetQuery<Customer>().FirstOrDefault(x => x.Id == SelectedItem.Id);

                            context.Delete(db_cust);
                            context.SaveChanges();

                            // Commands are re-evaluated and the row removed only after SaveChanges
                            // returns. If saving throws, the row stays in the list.
                            InvalidateCommands();
                            this.Items.Remove(SelectedItem);
                        }
                    }
                }
                else
                {
                    // Orders are checked first, so a customer with both orders and users gets only
                    // the orders message.
                    if (SelectedItem.OrderCount > 0)
                    {
                        string msg = Tomers.WPF.Localization.LanguageDictionary.Current.Translate(
                            "Loc.BriveMex.Common.Text.CustomerHasOrders", "Text",
                            "Asiakasta ei voi poistaa, koska asiakkaalla on tilauksia.");

                        _dialogService.ShowErrorDialog(msg);
                    }
                    else if (SelectedItem.UserCount > 0)
                    {
                        string msg =  Tomers.WPF.Localization.LanguageDictionary.Current.Translate(
                            "Loc.BriveMex.Common.Text.CompanyHasUsers", "Text",
                            "Yritystä ei voi poistaa, koska yrityksellä on käyttäjiä.");

                        _dialogService.ShowErrorDialog(msg);
                    }
                }
            }
        }
        public bool DeleteCustomer_CanExecute(object parameter)
        {
            return this.SelectedItem != null;
        }
        #endregion
    }
}
