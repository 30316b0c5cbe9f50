/*
 * Lists the stored custom fields in the settings view and offers ribbon actions to add, delete,
 * edit and reorder them. OnRefresh loads field ids in their stored Order, builds and refreshes one
 * CustomFieldViewModel per id, then swaps in a new Items collection. Add and edit go through modal
 * dialogs, and delete removes the entity from the database before removing it from Items. A drop
 * arms _dropCommandState, and the collection-change handler uses it to write the new positions
 * back as Order values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class CustomFieldSettingManagerViewModel : ObjectManagerViewModel<CustomFieldViewModel, SettingsManagerViewModel>, ISettingsView
    {
        public DelegateCommand AddCommand { get; private set; }
        public override DelegateCommand DeleteItemsCommand { get; }
        public DelegateCommand EditCommand { get; private set; }
        public DelegateCommand DropCommand { get; private set; }

        public override string Text => (string)GetTranslation.CustomFields;
        public string Group { get; } = (string)GetTranslation.General;
        public System.Uri Image => Icons.ExtraSmall;

        /// <summary>
        /// Reorder state: 0 is idle, DropCommand sets 1, the first collection change after a drop
        /// moves it to 2, and the second change saves and resets it to 0.
        /// </summary>
        private int _dropCommandState = 0;
        public CustomFieldSettingManagerViewModel(SettingsManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, true)
        {
            AddCommand = new DelegateCommand(AddCommand_Executed);
            DeleteItemsCommand = new DelegateCommand(DeleteCommand_Executed, CustomFieldSelected);
            EditCommand = new DelegateCommand(EditCommand_Executed, CustomFieldSelected);
            DropCommand = new DelegateCommand(DropCommand_Executed);

            var addButton = new UserAction(GetTranslation.Add, Icons.AddNew, AddCommand);
            var deleteButton = new UserAction(GetTranslation.Delete, Icons.Delete, DeleteItemsCommand);
            var editButton = new UserAction(GetTranslation.Edit, Icons.Edit, EditCommand);
            UserActionTab = new UserActionTab(GetTranslation.CustomFields,
                new UserActionGroup(GetTranslation.CustomFields, new[] { addButton, deleteButton, editButton }));

            // Add, delete and edit are each wired to a ribbon button above, while DropCommand is
            // only registered here.
            SetCommands(AddCommand, DeleteItemsCommand, EditCommand, DropCommand);
            IsAutoInvalidateEnabled = true;
        }

        protected override async System.Threading.Tasks.Task OnRefresh(bool minorRefresh)
        {
            using (var context = _dataContextFactory.GetContext(false, false))
            {
                List<CustomFieldViewModel> customFieldVms = new List<CustomFieldViewModel>();
                var customFieldIds = context.GetQuery<CustomField>().OrderBy(x => x.Order).Select(x => x.Id).AsEnumerable();
                // Each lambda creates and adds its view model before its first await, so
                // customFieldVms keeps the Order sort of the query even though the refreshes run
                // concurrently.
                await System.Threading.Tasks.Task.WhenAll(customFieldIds.Select(async customFieldId =>
                {
                    var vm = new CustomFieldViewModel(this, CommonServices,
                        customFieldId);
                    customFieldVms.Add(vm);
                    await vm.Refresh(true);
                }));
                // Items is replaced as a whole rather than cleared and refilled.
                Items = new ObservableCollectionEx<CustomFieldViewModel>(customFieldVms);
            }
        }

        /// <summary>
        /// Shared can-execute check, so delete and edit are disabled until a row is selected.
        /// </summary>
        protected bool CustomFieldSelected(object parameter)
        {
            return SelectedItem != null;
        }

        protected void AddCommand_Executed(object parameter)
        {
            // Id 0 marks a new field that has not been saved yet.
            var vm = new CustomFieldViewModel(this,CommonServices, 0);
            bool? modalResult = _dialogService.ShowModalDialog(vm,
                (string)GetTranslation.NewCustomField);
            // A cancelled or closed dialog gives false or null, and the new view model is then
            // dropped without touching Items.
            if (modalResult != null && modalResult.Value)
            {
                Items.Add(vm);
            }
        }

        protected void DeleteCommand_Executed(object parameter)
        {
            string confirmMsg = (string)GetTranslation.GetDefault("Haluatko varmasti poistaa lisäkentän?", "ConfirmDeleteCustomField");
            if (UIHelper.ConfirmDelete(_dialogService, confirmMsg))
            {
                using (var context = _dataContextFactory.GetContext(false,false))
                {
                    // The selected row's entity is attached to this fresh context, because Delete
                    // needs the context to track it.
                    var entity = SelectedItem.Entity;
                    context.Attach(entity);
                    context.Delete(entity);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        _dialogService.ShowErrorDialog(ex);
                        // On a failed save the error is shown and the row stays in Items, so the
                        // list still matches the database.
                        return;
                    }
                    Items.Remove(SelectedItem);
                }
            }
        }

        protected async void EditCommand_Executed(object parameter)
        {   
            // The selected field is reloaded from the database first, so the dialog shows stored
            // values rather than any stale ones.
            await SelectedItem.Refresh(true);
            _dialogService.ShowModalDialog(SelectedItem);
        }

        protected void DropCommand_Executed(object parameter)
        {
            _dropCommandState = 1;
        }

        public override void OnItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_dropCommandState == 1)
            {
                _dropCommandState = 2;
            }
            else if (_dropCommandState == 2)
            {
                // Positions are written from 1 upward in the current list order, for example a
                // list reordered to C, A, B saves C=1, A=2, B=3.
                _dropCommandState = 0;
                using (var context = _dataContextFactory.GetContext())
                {
                    for (var i = 0; i < Items.Count; i++)
                    {
                        var entity = Items[i].Entity;
                        entity.Order = i+1;
                        context.AddOrUpdate(entity);
                    }
                    context.SaveChanges();
                }
            }
        }
    }
}
