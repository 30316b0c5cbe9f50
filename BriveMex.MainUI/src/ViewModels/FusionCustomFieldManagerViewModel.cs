/*
 * Manages the list of Fusion custom field mappings on the settings page. OnRefresh wraps each
 * stored FusionCustomField in its own editor view model and replaces Items with a new collection.
 * Add, Delete and Edit are exposed as ribbon buttons, and Delete and Edit are enabled only while a
 * row is selected. Add and Edit open the item's own modal dialog, which saves the entity itself.
 * Delete removes the row through a separate context and drops it from Items only after the save
 * succeeds.
 */
using Common.UI.Collections;
using System;
using System.Collections.Generic;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Interfaces;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// Lists the FusionCustomField mappings shown under the Fusion settings group.
    /// </summary>
    public class FusionCustomFieldManagerViewModel : ObjectManagerViewModel<FusionCustomFieldViewModel, SettingsManagerViewModel>, ISettingsView
    {
        public DelegateCommand AddCommand { get; }
        public override DelegateCommand DeleteItemsCommand { get; }
        public DelegateCommand EditCommand { get; }

        public string Group { get; } = (string)GetTranslation.Fusion;
        public System.Uri Image { get; } = Icons.FusionSmall;

        public FusionCustomFieldManagerViewModel(SettingsManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, true)
        {
            this.Text = (string)GetTranslation.FusionCustomFields;
            AddCommand = new DelegateCommand(AddCommand_Executed);
            // Delete and Edit share one CanExecute check, because both handlers dereference
            // SelectedItem without testing it.
            DeleteItemsCommand = new DelegateCommand(DeleteCommand_Executed, CustomFieldSelected);
            EditCommand = new DelegateCommand(EditCommand_Executed, CustomFieldSelected);

            // Button texts and images
            var addButton = new UserAction(GetTranslation.Add, Icons.AddNew, AddCommand);
            var deleteButton = new UserAction(GetTranslation.Delete, Icons.Delete, DeleteItemsCommand);
            var editButton = new UserAction(GetTranslation.Edit, Icons.Edit, EditCommand);
            UserActionTab = new UserActionTab(GetTranslation.FusionCustomFields,
                new UserActionGroup(GetTranslation.FusionCustomFields,
                    new[] { addButton, deleteButton, editButton }));

            SetCommands(AddCommand, DeleteItemsCommand, EditCommand);
            IsAutoInvalidateEnabled = true;
        }

        /// <summary>
        /// Loads every stored mapping in query order, with no sort. The work is synchronous, so a
        /// completed task is returned.
        /// </summary>
        protected override System.Threading.Tasks.Task OnRefresh(bool minorRefresh)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var customFields = new List<FusionCustomFieldViewModel>();
                foreach (var dataModelItem in context.GetQuery<FusionCustomField>())
                {
                    customFields.Add(new FusionCustomFieldViewModel(this, CommonServices, dataModelItem));
                }

                // Each refresh builds a fresh collection instead of clearing the old one, so the
                // list always mirrors the stored rows at load time.
                Items = new ObservableCollectionEx<FusionCustomFieldViewModel>(customFields);
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// This returns false when nothing is selected, which keeps the Delete and Edit buttons
        /// disabled.
        /// </summary>
        protected bool CustomFieldSelected(object parameter)
        {
            return SelectedItem != null;
        }

        protected void AddCommand_Executed(object parameter)
        {
            // A new entity has Id 0. The dialog's OK inserts it, and it joins Items only when the
            // dialog returns true.
            var entity = new FusionCustomField();
            var vm = new FusionCustomFieldViewModel(this, CommonServices, entity);
            var title = (string)GetTranslation.FusionCustomFields;
            var modalResult = _dialogService.ShowModalDialog(vm, title);
            if (modalResult != null && modalResult.Value)
            {
                Items.Add(vm);
            }
        }

        protected void DeleteCommand_Executed(object parameter)
        {
            // The user must confirm first. Declining leaves both storage and Items untouched.
            var confirmMsg = (string)GetTranslation.ConfirmDeleteFusionCustomField;
            if (UIHelper.ConfirmDelete(_dialogService, confirmMsg))
            {
                using (var context = _dataContextFactory.GetContext())
                {
                    // The entity is attached to this context before Delete so that the context
                    // tracks it.
                    var entity = SelectedItem.Entity;
                    context.Attach(entity);
                    context.Delete(entity);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        // When the save fails, the error is shown and the method returns early, so
                        // the item stays in Items and remains selected.
                        _dialogService.ShowErrorDialog(ex);
                        return;
                    }
                    // The row is removed from the list only after SaveChanges succeeds, so Items
                    // never loses a row that still exists in storage.
                    Items.Remove(SelectedItem);
                }
            }
        }

        /// <summary>
        /// Reloads the selected mapping from storage before the dialog opens.
        /// </summary>
        protected async void EditCommand_Executed(object parameter)
        {
            // The dialog opens only after the reload completes. Because the handler is async void,
            // the command returns to its caller at this await.
            await SelectedItem.Refresh(true);
            // The dialog result is ignored here because the item is already in Items. Its own OK
            // and Cancel commands either save it or reload the stored values.
            _dialogService.ShowModalDialog(SelectedItem);
        }
    }
}
