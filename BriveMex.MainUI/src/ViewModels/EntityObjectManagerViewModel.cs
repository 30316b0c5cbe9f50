using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Common.DataModel.Models;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// Base for view models that edit one entity and list rows under it (a project's tree, a custom
    /// field's options, a style collection's styles): EntityEditorViewModelBase for the entity, and
    /// the item list, selection and custom columns of ObjectManagerViewModel through a shared
    /// ObjectManagerLogic.
    /// </summary>
    public abstract class EntityObjectManagerViewModel<TRowViewModel, TEntity, TParent> : EntityEditorViewModelBase<TEntity, TParent>,
        IUserActions<TRowViewModel>, IObjectManagerViewModel
        where TRowViewModel : class
        where TEntity : EntityBase
        where TParent : IViewModelBaseExtension
    {
        private readonly ObjectManagerLogic<TRowViewModel> _logic;

        public virtual DelegateCommand DeleteItemsCommand { get; }

        public Type RowType => typeof(TRowViewModel);

        public UserActionTab UserActionTab
        {
            get => _logic.UserActionTab;
            set => _logic.UserActionTab = value;
        }

        public ObservableCollectionEx<TRowViewModel> Items
        {
            get => _logic.Items;
            set => _logic.Items = value;
        }

        public int SelectedItemsCount => _logic.SelectedItemsCount;

        public TRowViewModel SelectedItem
        {
            get => _logic.SelectedItem;
            set => _logic.SelectedItem = value;
        }

        public ObservableCollectionEx<TRowViewModel> SelectedItems
        {
            get => _logic.SelectedItems;
            set => _logic.SelectedItems = value;
        }

        public List<RadGridViewCustomColumn> CustomColumns => _logic.CustomColumns;

        object ISelections.SelectedItem => SelectedItem;

        IEnumerable<object> ISelections.SelectedItems => SelectedItems;

        protected EntityObjectManagerViewModel(TParent parent, CommonUiServices commonServices, int entityId, bool multipleSelections = true)
            : base(parent, commonServices, entityId)
        {
            _logic = new ObjectManagerLogic<TRowViewModel>(this, _dataContextFactory, multipleSelections);
        }

        protected EntityObjectManagerViewModel(TParent parent, CommonUiServices commonServices, TEntity entity, bool multipleSelections = true)
            : base(parent, commonServices, entity)
        {
            _logic = new ObjectManagerLogic<TRowViewModel>(this, _dataContextFactory, multipleSelections);
        }

        /// <summary>
        /// Called by the logic after Items changes; subclasses override it to react.
        /// </summary>
        public virtual void OnItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        public virtual void OnSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        public void SetSelectedItemsSilent(IEnumerable<TRowViewModel> selectedItems)
        {
            _logic.SetSelectedItemsSilent(selectedItems);
        }

        public void SetSelectedItemsSilent(ObservableCollectionEx<TRowViewModel> selectedItems)
        {
            _logic.SetSelectedItemsSilent(selectedItems);
        }
    }

    /// <summary>
    /// The same for a view model with no parent (the main view model, the selections editor).
    /// </summary>
    public abstract class EntityObjectManagerViewModel<TRowViewModel, TEntity> : EntityObjectManagerViewModel<TRowViewModel, TEntity, IViewModelBaseExtension>
        where TRowViewModel : class
        where TEntity : EntityBase
    {
        protected EntityObjectManagerViewModel(CommonUiServices commonServices, int entityId, bool multipleSelections = true)
            : base(null, commonServices, entityId, multipleSelections)
        {
        }
    }
}
