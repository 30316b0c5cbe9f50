/*
 * Holds the items and the selection for a grid view model and reports every change to the owning
 * view model. For each change, ObjectManagerLogic first calls the parent's collection hook, then
 * raises property-changed notifications on the parent. When the parent's automatic invalidation is
 * off, it also invalidates the parent's commands on the UI thread. Multiple-selection mode keeps a
 * live SelectedItems collection and listens to its events. Single-selection mode keeps one field
 * and builds a fresh collection on each read. The abstract ObjectManagerViewModel creates the
 * logic with itself as parent, forwards its properties to it and offers empty hooks to override.
 * The logic's constructor also finds the entity type behind the row view model and loads its
 * custom grid columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Common.Licensing;
using BriveMex.CommonLib.Helpers;
using BriveMex.CommonLib.Interfaces;
using BriveMex.DataModel;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// Holds the item list and selection state for a grid view model and reports every change back
    /// to the owning view model. In single-selection mode, SelectedItems is a new collection built on
    /// each read, holding the selected item or, with none, nothing.
    /// </summary>
    public class ObjectManagerLogic<TRowViewModel> where TRowViewModel: class
    {
        /// <summary>
        /// Receives every notification and hook call from this class. It also supplies RowType,
        /// which the constructor reads to find the entity type.
        /// </summary>
        private readonly IObjectManagerViewModel _parent;

        /// <summary>
        /// Set only when the row type derives from EntityEditorViewModelBase; otherwise it stays
        /// null.
        /// </summary>
        public List<RadGridViewCustomColumn> CustomColumns { get; }

        private readonly bool _multipleSelections;
        private TRowViewModel _selectedItem;
        private ObservableCollectionEx<TRowViewModel> _selectedItems;
        protected ObservableCollectionEx<TRowViewModel> _items;

        public UserActionTab UserActionTab { get; set; }

        public ObservableCollectionEx<TRowViewModel> Items
        {
            get { return _items; }
            set
            {
                // Weak handlers keep the observed collection from holding this object alive. The
                // old collection is unhooked before the swap, and the new one is hooked after the
                // notification.
                if (_items != null)
                {
                    WeakEventManager<ObservableCollection<TRowViewModel>, NotifyCollectionChangedEventArgs>.
                        RemoveHandler(_items, "CollectionChanged", Items_CollectionChanged);
                }

                _items = value;
                // Assigning a new list notifies the parent just as a change inside the list does,
                // including when the new value is null.
                ItemsCollectionChanged();

                if (_items != null)
                {
                    WeakEventManager<ObservableCollection<TRowViewModel>, NotifyCollectionChangedEventArgs>.
                        AddHandler(_items, "CollectionChanged", Items_CollectionChanged);
                }
            }
        }

        /// <summary>
        /// In single-selection mode the count is 0 or 1.
        /// </summary>
        public int SelectedItemsCount => SelectedItems?.Count ?? 0;
        
        public TRowViewModel SelectedItem
        {
            // In multiple-selection mode a single SelectedItem exists only when exactly one item
            // is selected. With two items selected the getter returns null.
            get => _multipleSelections
                ? (SelectedItems?.Count() == 1 ? SelectedItems.First() : null)
                : _selectedItem;
            set
            {
                if (_multipleSelections)
                {
                    // In multiple-selection mode the setter edits the live collection in place.
                    // Each Clear or Add reaches the parent through
                    // SelectedItems_CollectionChanged.
                    SelectedItems.Clear();
                    if (value != null)
                        SelectedItems.Add(value);
                }
                else
                {
                    _selectedItem = value;
                    // Single-selection mode has no collection to raise events, so the notification
                    // is called directly with null arguments.
                    SelectedItemsCollectionChanged(null);
                }
            }
        }

        public ObservableCollectionEx<TRowViewModel> SelectedItems
        {
            // In single-selection mode every read returns a new collection. Adding to or removing
            // from it does not change the selection.
            get => _multipleSelections ? _selectedItems : _selectedItem == null ? new ObservableCollectionEx<TRowViewModel>() : new ObservableCollectionEx<TRowViewModel> { _selectedItem };
            set
            {
                if (_multipleSelections)
                {
                    if (_selectedItems != null)
                    {
                        WeakEventManager<ObservableCollection<TRowViewModel>, NotifyCollectionChangedEventArgs>.
                            RemoveHandler(_selectedItems, "CollectionChanged", SelectedItems_CollectionChanged);
                    }

                    _selectedItems = value;
                    // Replacing the collection counts as a selection change and passes null
                    // arguments, because no collection event caused it.
                    SelectedItemsCollectionChanged(null);

                    if (_selectedItems != null)
                    {
                        WeakEventManager<ObservableCollection<TRowViewModel>, NotifyCollectionChangedEventArgs>.
                            AddHandler(_selectedItems, "CollectionChanged", SelectedItems_CollectionChanged);
                    }
                }
                else SetSelectedItemsInSingleSelectionMode(value);
            }
        }

        public ObjectManagerLogic(IObjectManagerViewModel parent, IDataContextFactory dataContextFactory, bool multipleSelections = true)
        {
            _parent = parent;
            _multipleSelections = multipleSelections;

            // Walks up the base types until one whose name starts with the generic name
            // EntityEditorViewModelBase` and takes its first type argument. For example,
            // OrderViewModel gives Order. The interface check beforehand means such a base type is
            // expected to exist.
            var t = parent.RowType;
            Type entity = null;

            if (typeof(IEntityEditorViewModelBase).IsAssignableFrom(t))
            {
                const string entityEditorViewModelBase = "EntityEditorViewModelBase`";

                do
                {
                    t = t.BaseType;
                } while (!t.Name.StartsWith(entityEditorViewModelBase));

                entity = t.GetGenericArguments()[0];
            }

            if (entity != null)
            {
                // A data context is opened only long enough to read the entity's custom fields,
                // then disposed.
                using (var db = dataContextFactory.GetContext())
                {
                    var container = new CustomFieldContainer(entity, db);
                    CustomColumns = CustomFieldValueContainerViewModel.GetCustomColumns(container);
                }
            }

            if (_multipleSelections)
            {
                _selectedItems = new ObservableCollectionEx<TRowViewModel>();
                WeakEventManager<ObservableCollection<TRowViewModel>, NotifyCollectionChangedEventArgs>.
                    AddHandler(_selectedItems, "CollectionChanged", SelectedItems_CollectionChanged);
            }
            else
                SetSelectedItemsInSingleSelectionModeSilent(new ObservableCollectionEx<TRowViewModel>());
        }

        /// <summary>
        /// Sets the field directly without notifications. Its sibling,
        /// SetSelectedItemsInSingleSelectionMode, goes through the SelectedItem setter and so
        /// notifies. Both throw ArgumentException for more than one item.
        /// </summary>
        private void SetSelectedItemsInSingleSelectionModeSilent(
            ObservableCollectionEx<TRowViewModel> value)
        {
            if (value.Count == 0)
                _selectedItem = null;
            else if (value.Count == 1)
                _selectedItem = value[0];
            else
                throw new ArgumentException(
                    "Trying to set multiple selections when control is in single selection mode!");
        }

        private void SetSelectedItemsInSingleSelectionMode(ObservableCollectionEx<TRowViewModel> value)
        {
            if (value.Count == 0)
                SelectedItem = null;
            else if (value.Count == 1)
                SelectedItem = value[0];
            else
                throw new ArgumentException(
                    "Trying to set multiple selections when control is in single selection mode!");
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The hook runs before the property-changed notification, so overrides see the change
            // first.
            OnItemsCollectionChanged(e);
            ItemsCollectionChanged();
        }

        private void ItemsCollectionChanged()
        {
            _parent.OnPropertyChangedPublic(nameof(Items));
            // Dispatcher.Invoke runs synchronously on the application's UI thread. The command
            // refresh is therefore finished before this method returns.
            if (!_parent.IsAutoInvalidateEnabled)
                Application.Current.Dispatcher.Invoke(() => _parent.InvalidateCommands());
        }

        /// <summary>
        /// Virtual so that a subclass of the logic can intercept changes. By default it forwards
        /// them to the parent's hook.
        /// </summary>
        public virtual void OnItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            _parent.OnItemsCollectionChanged(e);
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SelectedItemsCollectionChanged(e);
        }

        private void SelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Order of steps: first the hook, then notifications for SelectedItems,
            // SelectedItemsCount and SelectedItem, then command invalidation.
            OnSelectedItemsCollectionChanged(e);
            _parent.OnPropertyChangedPublic(nameof(SelectedItems));
            _parent.OnPropertyChangedPublic(nameof(SelectedItemsCount));
            _parent.OnPropertyChangedPublic(nameof(SelectedItem));
            if (!_parent.IsAutoInvalidateEnabled)
                Application.Current.Dispatcher.Invoke(() => _parent.InvalidateCommands());
        }

        public virtual void OnSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            _parent.OnSelectedItemsCollectionChanged(e);
        }

        /// <summary>
        /// For internal use only!
        /// Call this method to change SelectedItems collection in a Creational event (not Callback).
        /// For instance when there is no need to reload view model.
        /// </summary>
        /// <param name="selectedItems">New collection of SelectedItems</param>
        public void SetSelectedItemsSilent(IEnumerable<TRowViewModel> selectedItems)
        {
            // Copies the sequence into a new collection and replaces the selection without any
            // notification. Single-selection mode still rejects more than one item.
            var selectedItemsObservable = new ObservableCollectionEx<TRowViewModel>(selectedItems);
            if (_multipleSelections)
                _selectedItems = selectedItemsObservable;
            else
                SetSelectedItemsInSingleSelectionModeSilent(selectedItemsObservable);
        }

        /// <summary>
        /// For internal use only!
        /// Call this method to change SelectedItems collection in a Creational event (not Callback).
        /// For instance when there is no need to reload view model.
        /// </summary>
        /// <param name="selectedItems">New collection of SelectedItems</param>
        public void SetSelectedItemsSilent(ObservableCollectionEx<TRowViewModel> selectedItems)
        {
            // Stores the given collection itself rather than a copy, again without notifications.
            if (_multipleSelections)
                _selectedItems = selectedItems;
            else
                SetSelectedItemsInSingleSelectionModeSilent(selectedItems);
        }
    }

    /// <summary>
    /// Base class for view models that manage a grid of rows. All item and selection state lives in
    /// the ObjectManagerLogic instance, and this class only forwards to it. Subclasses override the
    /// two On...Changed hooks to react to changes.
    /// </summary>
    public abstract class ObjectManagerViewModel<TRowViewModel, TParent> : CustomViewModelBaseExtension<TParent>,
        IUserActions<TRowViewModel>, IObjectManagerViewModel
        where TParent : IViewModelBaseExtension
        where TRowViewModel : class
    {
        private readonly ObjectManagerLogic<TRowViewModel> _logic;

        public virtual DelegateCommand DeleteItemsCommand { get; }

        /// <summary>
        /// Read by the logic's constructor to find the entity type and its custom columns.
        /// </summary>
        public Type RowType => typeof(TRowViewModel);

        #region IUseractions

        public UserActionTab UserActionTab
        {
            get => _logic.UserActionTab;
            set => _logic.UserActionTab = value;
        }

        #endregion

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

        /// <summary>
        /// Explicit interface members expose the same selection as object types.
        /// </summary>
        object ISelections.SelectedItem => SelectedItem;

        IEnumerable<object> ISelections.SelectedItems => SelectedItems;

        public ObjectManagerViewModel(TParent parent, CommonUiServices commonServices, bool multipleSelections = true) 
            : base(parent, commonServices)
        {
            // The logic is built with this instance as its parent. From then on it calls back into
            // OnPropertyChangedPublic, InvalidateCommands and the hooks below.
            _logic = new ObjectManagerLogic<TRowViewModel>(this, _dataContextFactory, multipleSelections);
        }


        /// <summary>
        /// Empty by default. It is called for every change in Items before the property-changed
        /// notification.
        /// </summary>
        public virtual void OnItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Empty by default. It is called for every selection change before the selection
        /// notifications.
        /// </summary>
        public virtual void OnSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// For internal use only!
        /// Call this method to change SelectedItems collection in a Creational event (not Callback).
        /// For instance when there is no need to reload view model.
        /// </summary>
        /// <param name="selectedItems">New collection of SelectedItems</param>
        public void SetSelectedItemsSilent(IEnumerable<TRowViewModel> selectedItems)
        {
            _logic.SetSelectedItemsSilent(selectedItems);        
        }

        /// <summary>
        /// For internal use only!
        /// Call this method to change SelectedItems collection in a Creational event (not Callback).
        /// For instance when there is no need to reload view model.
        /// </summary>
        /// <param name="selectedItems">New collection of SelectedItems</param>
        public void SetSelectedItemsSilent(ObservableCollectionEx<TRowViewModel> selectedItems)
        {
            _logic.SetSelectedItemsSilent(selectedItems);
        }
    }
}
