using Common.DataModel.Models;
using Common.UITelerik.Interfaces;
using BriveMex.MainUI.Helpers;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Common.DataModel.Interfaces;
using System;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// Base for editors of a single entity. It loads through ViewModelFromEntity, saves through
    /// EntityFromViewModel, and saves automatically when a property listed in AutoSaveProperties
    /// changes while auto-save is on.
    /// </summary>
    public abstract class EntityEditorViewModelBase<TEntity, TParent> : CustomViewModelBaseExtension<TParent>, IEntityEditorViewModelBase<TParent>
        where TEntity : EntityBase
        where TParent : IViewModelBaseExtension
    {
        int _id;
        TEntity _entity;
        private bool _isAutoSaveEnabled;

        /// <summary>
        /// Indicates that auto-save is enabled
        /// </summary>
        public bool IsAutoSaveEnabled { get { return _isAutoSaveEnabled; } set { _isAutoSaveEnabled = value; } }

        /// <summary>
        /// Properties that will be automatically saved when changed
        /// </summary>
        public List<string> AutoSaveProperties { get; }

        /// <summary>
        /// The {TEntity} that the ViewModel will represent
        /// </summary>
        public TEntity Entity
        {
            get => _entity;
            protected set
            {
                _entity = value;
                OnPropertyChanged(nameof(Entity));
            }
        }

        /// <summary>
        /// The ID of the {TEntity} that the ViewModel will represent
        /// </summary>
        public virtual int Id
        {
            // Once the entity has a positive Id, that Id wins over the field, so setting Id then
            // has no visible effect. For example, Entity.Id 0 with _id 5 gives 5, and Entity.Id 12
            // gives 12.
            get => (Entity != null && Entity.Id > 0) ? Entity.Id : _id;
            set
            {
                _id = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Auto-save starts off, and within this class only SaveChanges turns it on.
        /// </summary>
        private EntityEditorViewModelBase(TParent parent, CommonUiServices commonServices, int entityId, TEntity entity) : base(parent, commonServices)
        {
            AutoSaveProperties = new List<string>();
            _id = entityId;
            IsAutoSaveEnabled = false;
            _entity = entity;
        }

        public EntityEditorViewModelBase(TParent parent, CommonUiServices commonServices, int entityId) : this(parent, commonServices, entityId, default(TEntity)) { }
        /// <summary>
        /// entity must not be null, because its Id is read before the constructor body runs.
        /// </summary>
        public EntityEditorViewModelBase(TParent parent, CommonUiServices commonServices, TEntity entity) : this(parent, commonServices, entity.Id, entity) { }

        /// <summary>
        /// Called when saving the ViewModel, this method should create an EF-compliant version of the data using the context.
        /// If database interaction is needed, it should be done on a clean context, here we only care about data from the ViewModel
        /// properties.
        /// </summary>
        protected virtual TEntity EntityFromViewModel(IDataContext context)
        {
            // Setting the state to Modified makes SaveChanges write every column of Entity, not
            // only the changed ones.
            context.Attach(Entity);
            context.SetState(Entity, Microsoft.EntityFrameworkCore.EntityState.Modified);

            return Entity;
        }

        /// <summary>
        /// Called when refreshing the ViewModel, this method should return an instance of the ViewModel
        /// with data retrieved from the database. The context can be used to get the data.
        /// </summary>
        protected virtual Task<TEntity> ViewModelFromEntity(IDataContext context, bool minorRefresh) => Task.FromResult(Entity);

        /// <summary>
        /// Gets an {TEntity} from a {IDataContext} using the <see cref="ViewModelFromEntity"/> method and
        /// sets it as the ViewModel
        /// </summary>
        protected override async Task OnRefresh(bool minorRefresh)
        {
            // Without a factory the context is null. The base ViewModelFromEntity ignores the
            // context, but overrides that query through it would fail in that case.
            using (var context = _dataContextFactory?.GetContext())
            {
                Entity = await ViewModelFromEntity(context, minorRefresh);
            }
        }

        /// <summary>
        /// Gets an {TEntity} from the current ViewModel using the <see cref="EntityFromViewModel"/> method,
        /// saves it via the context and performs additional after-save actions using <see cref="AfterSaveChanges"/>
        /// </summary>
        protected async Task SaveChanges()
        {
            // Auto-save is off while saving, so property changes raised by the save or by
            // AfterSaveChanges do not start a nested save. It is switched on afterwards even if it
            // was off before.
            IsAutoSaveEnabled = false;
            IsBusy = true;
            using (var context = _dataContextFactory.GetContext())
            {
                // The return value is unused. The save relies on the entity being attached to this
                // context, so overrides must attach or add what they build.
                EntityFromViewModel(context);

                context.SaveChanges();
            }

            await AfterSaveChanges(); // Perform additional save actions

            IsBusy = false;
            IsAutoSaveEnabled = true;
        }

        /// <summary>
        /// Performs additional actions after the entity was saved
        /// </summary>
        protected virtual async Task AfterSaveChanges()
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Hides the base overload so that single-property notifications go through the auto-save
        /// check, each with a fresh list of called properties.
        /// </summary>
        public new void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            List<string> calls = new List<string>();
            OnPropertyChanged(calls, propertyName);
        }

        /// <summary>
        /// The caller continues before an auto-save finishes, and the notification goes out only
        /// after the save. A full refresh clears propertyName, so it matches AutoSaveProperties
        /// only if that list holds null.
        /// </summary>
        public override async void OnPropertyChanged(List<string> calledProperties, [CallerMemberName] string propertyName = null, bool fullRefresh = false)
        {
            if (fullRefresh)
                propertyName = null; //as full refresh is set, the propertyName does not matter

            // If auto-save is enabled and the property is tracked, save before notifying
            if (IsAutoSaveEnabled && !InstanceIsBusy && AutoSaveProperties.Contains(propertyName))
                await SaveChanges();

            base.OnPropertyChanged(calledProperties, propertyName, fullRefresh);
        }
    }

    public abstract class EntityEditorViewModelBase<TEntity> : EntityEditorViewModelBase<TEntity, IViewModelBaseExtension>
        where TEntity : EntityBase
    {
        public EntityEditorViewModelBase(IViewModelBaseExtension parent, CommonUiServices commonServices, int entityId) : base(parent, commonServices, entityId) { }

        public EntityEditorViewModelBase(IViewModelBaseExtension parent, CommonUiServices commonServices, TEntity entity) : base(parent, commonServices, entity) { }
    }
}
