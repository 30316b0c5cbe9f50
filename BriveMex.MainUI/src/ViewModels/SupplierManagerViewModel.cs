/*
 * Manages supplier records in the settings screen. On each refresh the manager loads every
 * Supplier row into a new SupplierViewModel wrapper. It exposes add, edit and delete both as
 * commands and as a user action tab. Add and edit show the wrapper as a modal dialog and save only
 * when the dialog returns true, each in its own short-lived data context. Delete asks for
 * confirmation first. SupplierViewModel passes most fields straight through to its Supplier entity
 * and keeps the password pair locally. On OK it stores a hash of the password and clears the
 * default flag on other stored suppliers before closing.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.Utils;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class SupplierSettingManagerViewModel : ObjectManagerViewModel<SupplierViewModel, SettingsManagerViewModel>, ISettingsView
    {
        #region Private fields

        private ObservableCollectionEx<SettingEditorViewModel> _settings;

        #endregion

        #region Commands

        public DelegateCommand AddCommand { get; }
        public DelegateCommand EditCommand { get; }
        public override DelegateCommand DeleteItemsCommand { get; }

        #endregion

        #region Public properties

        /// <summary>
        /// The parent settings screen groups panels by this value.
        /// </summary>
        public string Group { get; } = GetTranslation.General;

        public Uri Image { get; } = Icons.DudeSmall;
        public ObservableCollectionEx<SettingEditorViewModel> Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged(nameof(Settings));
            }
        }

        #endregion

        public SupplierSettingManagerViewModel(SettingsManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, true)
        {
            Text = GetTranslation.SupplierSpecificSettings;

            _text = GetTranslation.SupplierSpecificSettings;
            AddCommand = new DelegateCommand(AddCommand_Executed);
            // Edit and delete stay disabled while nothing is selected. Add is always available.
            EditCommand = new DelegateCommand(EditCommand_Executed, UserSelected);
            DeleteItemsCommand = new DelegateCommand(DeleteCommand_Executed, UserSelected);

            UserAction addCommand = new UserAction(GetTranslation.Add, Icons.AddNew, AddCommand);
            UserAction editCommand = new UserAction(GetTranslation.Edit, Icons.Edit, EditCommand);
            UserAction deleteCommand = new UserAction(GetTranslation.Delete, Icons.Delete, DeleteItemsCommand);

            // The three user actions wrap the same command objects that are registered below, so
            // the tab buttons and the commands share enable state.
            UserActionGroup editGroup = new UserActionGroup(GetTranslation.SupplierSpecificSettings, new[] { addCommand, editCommand, deleteCommand });

            UserActionTab = new UserActionTab(GetTranslation.SupplierSpecificSettings, new UserActionGroup[] { editGroup });

            Commands.AddRange(new[] { AddCommand, EditCommand, DeleteItemsCommand });
            IsAutoInvalidateEnabled = true;
        }

        #region Private methods

        protected override async Task OnRefresh(bool minorRefresh)
        {
            // Each refresh replaces Items with a new collection of new wrappers, so earlier
            // wrapper instances are no longer in Items. All wrappers refresh concurrently, and the
            // method waits for them while the context is still open.
            using (var context = _dataContextFactory.GetContext())
            {
                var suppliers = context.GetQuery<Supplier>().ToList();
                Items = new ObservableCollectionEx<SupplierViewModel>(suppliers.Select(supplier => new SupplierViewModel(this, CommonServices, supplier)));
                await Task.WhenAll(Items.Select(x => x.Refresh()));
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset || e.Action == NotifyCollectionChangedAction.Replace)
            {
                OnPropertyChanged(nameof(Items));
            }
        }

        #endregion

        #region Commands

        private bool UserSelected(object param)
        {
            return SelectedItem != null;
        }

        private async void AddCommand_Executed(object param)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                // The new wrapper owns a fresh Supplier entity that stays unsaved until the dialog
                // returns true.
                var newSupplier = new SupplierViewModel(this, CommonServices);
                await newSupplier.Refresh();
                var result = _dialogService.ShowModalDialog(newSupplier, GetTranslation.NewSupplier, 300, 375);
                if (result != null)
                {
                    // A null or false dialog result saves nothing. The result is cast to bool, so
                    // it must be a boolean when it is not null.
                    if ((bool)result == true)
                    {
                        // If the user ticked IsDefault, the dialog's OK handler has already
                        // cleared and saved the flag on other suppliers. This save then stores the
                        // new supplier as the only default.
                        context.Add(newSupplier.Entity);

                        context.SaveChanges();
                        Items.Add(newSupplier);
                    }
                }
            }
            // The refresh reloads everything from the database after any outcome, replacing the
            // wrapper that was just added to Items.
            await Refresh(false);
        }


        private void EditCommand_Executed(object param)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var result = _dialogService.ShowModalDialog(SelectedItem, GetTranslation.Supplier, 300, 375);
                if (result != null)
                {
                    if ((bool)result == true)
                    {
                        // The entity came from a context that is already disposed, so it is
                        // attached here and marked Modified, which writes all its columns on save.
                        context.Attach(SelectedItem.Entity);
                        context.SetState(SelectedItem.Entity, Microsoft.EntityFrameworkCore.EntityState.Modified);
                        context.SaveChanges();
                    }
                }
            }

            // The reload is started without awaiting, so it continues after this method returns.
            Refresh(false);

        }


        private void DeleteCommand_Executed(object param)
        {
            var message = GetTranslation.GetDefault("Haluatko varmasti poistaa toimittajan?", "ConfirmDeleteSupplier");

            if (UIHelper.ConfirmDelete(_dialogService, message))
            {
                // The entity is attached to this new context before it is deleted.
                using (var context = _dataContextFactory.GetContext())
                {
                    context.Attach(SelectedItem.Entity);
                    context.Delete(SelectedItem.Entity);
                    context.SaveChanges();
                }

                // Items is updated in place here without a reload from the database.
                Items.Remove(SelectedItem);
            }
        }

        #endregion
    }

    public class SupplierViewModel : EntityEditorViewModelBase<Supplier, SupplierSettingManagerViewModel>
    {
        #region Private fields

        /// <summary>
        /// Title and OK text are dialog labels only and are not stored on the entity.
        /// </summary>
        private string _title;
        private string _okButtonText;
        /// <summary>
        /// The plain password and its confirmation live only in the view model. The entity receives
        /// just PasswordHash, and only when OK is pressed.
        /// </summary>
        private string _password;
        private string _passwordConfirmation;

        #endregion

        #region Commands

        public DelegateCommand OkCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        #endregion

        #region Public properties

        /// <summary>
        /// These pass-through properties write straight to Entity, so dialog edits change the
        /// entity object as soon as they are typed, before OK or Cancel.
        /// </summary>
        public string Name
        {
            get { return Entity.Name; }
            set { Entity.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        public bool IsDefault
        {
            get { return Entity.IsDefault; }
            set { Entity.IsDefault = value; OnPropertyChanged(nameof(IsDefault)); }
        }

        public SupplierType SupplierType
        {
            get { return Entity.SupplierType; }
            set { Entity.SupplierType = value; OnPropertyChanged(nameof(SupplierType)); }
        }

        public string Username
        {
            get { return Entity.Username; }
            set { Entity.Username = value; OnPropertyChanged(nameof(Username)); }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public string PasswordConfirmation
        {
            get { return _passwordConfirmation; }
            set
            {
                _passwordConfirmation = value;
                OnPropertyChanged(nameof(PasswordConfirmation));
            }
        }

        public string Url
        {
            get { return Entity.Url; }
            set { Entity.Url = value; OnPropertyChanged(nameof(Url)); }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string OkButtonText
        {
            get { return _okButtonText; }
            set
            {
                _okButtonText = value;
                OnPropertyChanged(nameof(OkButtonText));
            }
        }

        /// <summary>
        /// Lists every declared SupplierType value for the dialog's type choice.
        /// </summary>
        public IEnumerable<SupplierType> SupplierTypes => ((SupplierType[])Enum.GetValues(typeof(SupplierType))).Cast<SupplierType>();
        #endregion

        /// <summary>
        /// The add constructor wraps a new empty Supplier. The other constructor wraps a loaded
        /// row.
        /// </summary>
        public SupplierViewModel(SupplierSettingManagerViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, new Supplier())
        {
            SetTextsForModifyPopup();
            Initialize();
        }

        public SupplierViewModel(SupplierSettingManagerViewModel parent, CommonUiServices commonServices, Supplier entity) : base(parent, commonServices, entity)
        {
            SetTextsForModifyPopup();
            Initialize();
        }

        #region private methods

        private void Initialize()
        {
            // Empty passwords mean OK leaves an existing PasswordHash untouched unless the user
            // types a new password.
            _password = "";
            _passwordConfirmation = "";

            OkCommand = new DelegateCommand(OkCommand_Executed, OkCommand_CanExecute);
            CancelCommand = new DelegateCommand(CancelCommand_Executed);

            Commands.AddRange(new[] { OkCommand, CancelCommand });
            IsAutoInvalidateEnabled = true;
        }

        private void SetTextsForModifyPopup()
        {
            Title = GetTranslation.Supplier;
            OkButtonText = GetTranslation.Save;
        }

        protected void OkCommand_Executed(object parameter)
        {
            // Example: editing only the URL with both password boxes empty skips hashing and keeps
            // the stored hash.
            if (Password.Length > 0)
            {
                Entity.PasswordHash = ZALRIRO.Common.Utils.SHA1Calculator.CalculateHash(Password);
            }
            // Every stored supplier flagged as default is cleared and saved at once in a separate
            // context. When this supplier was already the stored default, its row is cleared too,
            // and the caller's later Modified save writes true back.
            if (IsDefault)
            {
                using (var context = _dataContextFactory.GetContext())
                {
                    var suppliers = context.GetQuery<Supplier>().Where(x => x.IsDefault).ToList();
                    if (suppliers.Count > 0)
                    {
                        suppliers.ForEach(x => { x.IsDefault = false; });
                        context.SaveChanges();
                    }
                }
            }

            DialogResult = true;
            Close();
        }

        protected bool OkCommand_CanExecute(object parameter)
        {
            // Username must be non-empty; a null Username makes the lifted comparison false. Both
            // passwords must match, so two empty boxes are accepted.
            return Username?.Length > 0 && Password == PasswordConfirmation;
        }

        protected async void CancelCommand_Executed(object parameter)
        {
            // The wrapper is refreshed and the labels are reset before the dialog closes. The
            // false result makes the caller skip saving.
            await Refresh(true);
            SetTextsForModifyPopup();

            DialogResult = false;
            Close();
        }

        #endregion
    }
}
