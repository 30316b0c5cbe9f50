/*
 * Manages the list of application users in settings, offering add, edit and delete commands
 * through a ribbon action group. Each command works on a UserViewModel shown in a modal dialog.
 * Only when the dialog returns true is the change written through a short-lived data context.
 * Refresh replaces Items with one UserViewModel per stored user and refreshes them all
 * concurrently.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using ZALRIRO.Common.Utils;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class UserManagerViewModel : ObjectManagerViewModel<UserViewModel, SettingsManagerViewModel>, ISettingsView
    {
        public DelegateCommand AddCommand { get; }
        public DelegateCommand EditCommand { get; }

        public override DelegateCommand DeleteItemsCommand { get; }

        public Uri Image { get; } = Icons.DudeSmall;

        public string Group { get; } = GetTranslation.General;

        public UserManagerViewModel(SettingsManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, true)
        {
            _text = GetTranslation.UserManager;
            AddCommand = new DelegateCommand(AddCommand_Executed);
            // Edit and delete can run only while a user is selected. Add is always available.
            EditCommand = new DelegateCommand(EditCommand_Executed, UserSelected);
            DeleteItemsCommand = new DelegateCommand(DeleteCommand_Executed, UserSelected);

            var add = new UserAction(GetTranslation.Add, Icons.AddNew, AddCommand);
            var modify = new UserAction(GetTranslation.Edit, Icons.Edit, EditCommand);
            var delete = new UserAction(GetTranslation.Delete, Icons.Delete, DeleteItemsCommand);

            UserActionTab = new UserActionTab(GetTranslation.UserManager, new UserActionGroup(GetTranslation.UserManager, add, modify, delete));

            Commands.AddRange(new DelegateCommand[] { AddCommand, EditCommand, DeleteItemsCommand });
            IsAutoInvalidateEnabled = true;
        }

        /// <summary>
        /// Raises Items for add, remove, reset and replace actions; a move does not raise it.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset || e.Action == NotifyCollectionChangedAction.Replace)
            {
                OnPropertyChanged("Items");
            }
        }

        private bool UserSelected(object param)
        {
            return SelectedItem != null;
        }

        /// <summary>
        /// The new user's view model is refreshed before the dialog opens so that its company list
        /// is filled. The entity is added to the context and Items only after the dialog confirms,
        /// so a cancelled dialog leaves the database untouched.
        /// </summary>
        private async void AddCommand_Executed(object param)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var newUser = new UserViewModel(this, CommonServices);
                await newUser.Refresh(minorRefresh: false);

                var dialogResult = _dialogService.ShowModalDialog(newUser, GetTranslation.NewUser, 300, 375);

                if (dialogResult == true)
                {
                    context.Add(newUser.Entity);
                    context.SaveChanges();
                    Items.Add(newUser);
                }
            }
        }

        /// <summary>
        /// The dialog edits the selected view model's entity in memory. On confirmation the entity
        /// is attached to a fresh context and marked Modified, so SaveChanges writes the whole
        /// record rather than only tracked changes.
        /// </summary>
        private void EditCommand_Executed(object param)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var dialogResult = _dialogService.ShowModalDialog(SelectedItem, GetTranslation.User, 300, 475);

                if (dialogResult == true)
                {
                    context.Attach(SelectedItem.Entity);
                    context.SetState(SelectedItem.Entity, Microsoft.EntityFrameworkCore.EntityState.Modified);
                    context.SaveChanges();

                    // If the edited user is the one logged in, the login service is refreshed so
                    // it picks up the saved values.
                    if (SelectedItem.Entity.Id == CommonServices.LoginService.LoggedInUser.Id)
                    {
                        CommonServices.LoginService.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// The entity is attached and deleted in a fresh context. It is removed from Items only
        /// after SaveChanges returns, so if the save throws the list still shows the user.
        /// </summary>
        private void DeleteCommand_Executed(object param)
        {
            string message = GetTranslation.GetDefault("Haluatko varmasti poistaa käyttäjän?", "ConfirmDeleteUser");

            bool delete = UIHelper.ConfirmDelete(_dialogService, message);

            if (delete)
            {
                using (var context = _dataContextFactory.GetContext())
                {
                    context.Attach(SelectedItem.Entity);
                    context.Delete(SelectedItem.Entity);
                    context.SaveChanges();
                }

                this.Items.Remove(SelectedItem);
            }
        }

        /// <summary>
        /// Every refresh rebuilds the whole list from all users in the database. Each user's view
        /// model refresh, which loads its company list, runs concurrently and is awaited before the
        /// context is disposed.
        /// </summary>
        protected override async Task OnRefresh(bool minorRefresh)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var users = context.GetQuery<User>().ToList();

                Items = new ObservableCollectionEx<UserViewModel>(users.Select(user => new UserViewModel(this, CommonServices, user)));
                await Task.WhenAll(Items.Select(x => x.Refresh(minorRefresh: false)));
            }
        }
    }
}
