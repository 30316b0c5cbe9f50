using Common.UI.Collections;
using Common.UI.MVVM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Common.UI.Helpers
{
    /// <summary>
    /// Class to manage a list of Tree items where only some of them should be visible.
    /// 
    /// Item hierarchy is defined by the Children property of each item, and Level holds the depth of the item.
    /// New item children are automatically added to the list, therefore
    /// it is not needed to add all children of a newly added item to the list. They are added
    /// when the parent is expanded for the first time.
    /// </summary>
    /// <typeparam name="T">Types implement ITreeCollectionItem, whose Level and IsExpanded properties can be set.</typeparam>
    [Serializable]
    public class TreeCollectionManager<T> where T : class, ITreeCollectionItem
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of this class using an already existing collection. Already existing collection must implement IList interface.
        /// </summary>
        /// <param name="items">Existing collection. Must implement IList interface.</param>
        /// <returns>New TreeCollectionManager instance.</returns>
        public static TreeCollectionManager<T> CreateWithExistingCollection(IEnumerable<T> items)
        {
            return new TreeCollectionManager<T>(items);
        }

        /// <summary>
        /// Creates a new instance of this class with new ObservableCollection.
        /// </summary>
        /// <param name="items">Items to add to a new collection.</param>
        /// <returns>New TreeCollectionManager instance.</returns>
        public static TreeCollectionManager<T> CreateWithNewCollection(IEnumerable<T> items)
        {
            return new TreeCollectionManager<T>(new ObservableCollection<T>(items));
        }

        /// <summary>
        /// Creates a new instance of this class with new ExtendedObservableCollection. (This class has an improved handling
        /// of AddRange method with less calls of OnPropertyChanged event.)
        /// </summary>
        /// <param name="items">Items to add to a new collection.</param>
        /// <returns>New TreeCollectionManager instance.</returns>
        public static TreeCollectionManager<T> CreateWithNewCollectionEx(IEnumerable<T> items)
        {
            return new TreeCollectionManager<T>(new ObservableCollectionEx<T>(items));
        }
        #endregion Constructors

        /// <summary>
        /// Collection to which this manager is bound.
        /// </summary>
        public IEnumerable<T> Collection { get; private set; }

        private Common.UI.MVVM.RelayCommand _expandAllCommand;
        private Common.UI.MVVM.RelayCommand _collapseAllCommand;
        private ITreeCollectionItem _currentlyHandling;
        private HashSet<ITreeCollectionItem> _knownItems = new HashSet<ITreeCollectionItem>();

        /// <summary>
        ///  Initialize new instance of TreeCollectionManager class.
        /// </summary>
        /// <param name="items">List of items.</param>
        protected TreeCollectionManager(IEnumerable<T> items)
        {
            // Rows are inserted and removed by index, so a collection that is not an IList is
            // rejected.
            if (!(items is IList))
                throw new ArgumentException("Collection does not implement IList interface", nameof(items));
            Collection = items;
            // Roots are set to Level 0 and attached before any expansion, so child levels derive
            // from a known base.
            foreach (var item in Collection)
            {
                item.Level = 0;
                HandleNewItem(item);
            }
            // Iterates a copy because Expand inserts into the same collection. Only items present
            // at construction are checked; children inserted by Expand are not expanded here even
            // if their IsExpanded is already true.
            foreach (var item in Collection.ToList())
            {
                if (item.IsExpanded)
                    Expand(item);
            }
        }

        /// <summary>
        /// Instead of collection being IList, it will also have a support for collections.
        /// </summary>
        private IList _CollectionAsList
        {
            get { return Collection as IList; }
        }

        /// <summary>
        /// Gets number of added items.
        /// </summary>
        public int Count
        {
            get { return _CollectionAsList.Count; }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            T item = (T)sender;
            // Only outside changes to IsExpanded are acted on; the change the manager makes on the
            // item it is handling is ignored, so Expand and Collapse are not re-entered for it. A
            // collapse from outside always removes every shown descendant.
            if ((e.PropertyName == "IsExpanded") && (_currentlyHandling != item))
            {
                if (item.IsExpanded)
                    Expand(item);
                else
                    Collapse(item, true);
            }
        }

        /// <summary>
        /// Gets all root items.
        /// </summary>
        /// <returns>List of root items.</returns>
        public IEnumerable<T> GetRoots()
        {
            // Roots are recognised by Level 0 only. The result is a copy, so callers may remove
            // roots while iterating it, as Clear does.
            return Collection.Where(o => o.Level == 0).ToList();
        }

        /// <summary>
        /// Add new root item (level 0) to the list.
        /// </summary>
        /// <param name="root">Root object.</param>
        public void AddRoot(ITreeCollectionItem root)
        {
            // Level is reset even if the item sat elsewhere in the tree. A duplicate is not added
            // again, and HandleNewItem attaches the handler only once. New roots go to the end.
            root.Level = 0;
            HandleNewItem(root);
            if (!_CollectionAsList.Contains(root))
                _CollectionAsList.Add(root);
        }

        /// <summary>
        /// Removes root item form collection.
        /// </summary>
        /// <param name="root">Root item.</param>
        public void RemoveRoot(T root)
        {
            if (Collection.Contains(root))
            {
                // Collapsing first takes every shown descendant out of the list and detaches it;
                // removing the root alone would leave those rows behind.
                Collapse(root, true);
                _CollectionAsList.Remove(root);

                UnhandleNewItem(root);
            }
        }
        /// <summary>
        /// Removes all items from collection.
        /// </summary>
        public void Clear()
        {
            foreach (T item in GetRoots())
            {
                RemoveRoot(item);
            }
        }

        /// <summary>
        /// Adds new item to the collection. 
        /// </summary>
        /// <param name="parent">Parent (may be null for level 0)</param>
        /// <param name="newChild">The new item.</param>
        public void AddItem(ITreeCollectionItem parent, ITreeCollectionItem newChild)
        {
            // The child is appended to Children before GetIndex runs, because GetIndex locates it
            // by its position among its siblings. parent and its Children must be non-null, and
            // Children must implement IList. Level of newChild is set from parent.
            HandleNewItem(newChild);
            newChild.Level = parent.Level + 1;
            ((IList)parent.Children).Add(newChild);
            if (!parent.IsExpanded || !_CollectionAsList.Contains(parent))
                return;
            //sort that is being done every time add item is being added
            //is very costly, which is why in our case Index should be calculated 
            //and item should be added to a specific index.
            int index = GetIndex(parent, newChild);
            _CollectionAsList.Insert(index, newChild);
        }

        /// <summary>
        /// Returns the flat-list position for newChild: just after the last row of the nearest
        /// preceding sibling that is shown, or just after the parent when no such sibling is shown.
        /// Example: P at 2 with children A, B, C; A collapsed at 3, B expanded at 4 showing B1 and
        /// B2 at 5 and 6; inserting C gives 6 + 1 = 7.
        /// </summary>
        private int GetIndex(ITreeCollectionItem parent, ITreeCollectionItem newChild)
        {
            //This logic is used to calculate index where to insert a new item into _CollectionAsList collection based on a given parent item.
            //New item is added to _CollectionAsList based on a List copy of the items, which is better for handling items and sorting.
            IEnumerable<ITreeCollectionItem> col = Collection;
            List<ITreeCollectionItem> treeCollectionItemsAsList = col.ToList();

            // Holds only the siblings already present in the flat list, in Children order, so
            // hidden siblings never serve as the anchor.
            List<ITreeCollectionItem> itemsWhichHaveChildren = parent.Children.ToList().Where(o => treeCollectionItemsAsList.Contains(o)).ToList();
            List<ITreeCollectionItem> parenChildren = parent.Children.ToList();
            int newItemIndex = parenChildren.IndexOf(newChild);
            ITreeCollectionItem itemBeforeNode = null;
            // Scanning backwards finds the closest shown sibling whose position in Children comes
            // before the new child.
            for (int i = itemsWhichHaveChildren.Count - 1; i >= 0; i--)
            {
                ITreeCollectionItem item = itemsWhichHaveChildren[i];
                int index = parenChildren.IndexOf(item);
                if (newItemIndex > index)
                {
                    //if item is expanded, return the last item in a tree for it.
                    if (item.IsExpanded)
                    {
                        itemBeforeNode = GetLastItem(item, newChild);
                    }
                    else
                        itemBeforeNode = item;
                    break;
                }
            }
            if (itemBeforeNode == null)
                itemBeforeNode = parent;
            // If parent is not in the flat list, IndexOf yields -1 and the result is 0.
            return treeCollectionItemsAsList.IndexOf(itemBeforeNode) + 1;
        }

        /// <summary>
        /// Follows the last shown child downward while it is expanded, yielding the deepest last
        /// row of that subtree. Returns parent itself if it has no child in the flat list.
        /// </summary>
        private ITreeCollectionItem GetLastItem(ITreeCollectionItem parent, ITreeCollectionItem newChild)
        {
            IEnumerable<ITreeCollectionItem> col = Collection;
            List<ITreeCollectionItem> treeCollectionItemsAsList = col.ToList();
            ITreeCollectionItem lastChild = parent.Children.ToList().Where(o => treeCollectionItemsAsList.Contains(o)).LastOrDefault();
            if (lastChild == null)
                return parent;
            if (lastChild.IsExpanded)
            {
                return GetLastItem(lastChild, newChild);
            }
            else
                return lastChild;
        }

        /// <summary>
        /// Causes tree nodes to expand.
        /// </summary>
        /// <param name="item">Node to expand.</param>
        public void Expand(ITreeCollectionItem item)
        {
            _currentlyHandling = item;
            if (_CollectionAsList.IndexOf(item) < 0)// item is probably root item
                return;
            // Detaching around the assignment keeps this change from reaching
            // Item_PropertyChanged.
            item.PropertyChanged -= Item_PropertyChanged;
            item.IsExpanded = true;
            item.PropertyChanged += Item_PropertyChanged;
            if (item.Children != null)
            {
                foreach (ITreeCollectionItem newItem in item.Children)
                {
                    // Children already shown are skipped, so a repeated Expand inserts nothing
                    // twice. Each insert lands after the siblings inserted before it, which keeps
                    // Children order.
                    if (!_CollectionAsList.Contains(newItem))
                    {
                        int index = GetIndex(item, newItem);
                        _CollectionAsList.Insert(index, newItem);
                    }
                    // Level is assigned only the first time an item is seen; an item still in
                    // _knownItems keeps its earlier Level.
                    if (!_knownItems.Contains(newItem))
                    {
                        HandleNewItem(newItem);
                        newItem.Level = item.Level + 1;
                    }
                }
            }
            _currentlyHandling = null;
        }

        /// <summary>
        /// Causes tree nodes to expand.
        /// </summary>
        /// <param name="item">Node to expand.</param>
        public void ExpandAll(ITreeCollectionItem item)
        {
            // The parent is expanded before recursing, so its children are already in the flat
            // list when their own Expand runs. Unlike Expand, this requires Children to be
            // non-null.
            Expand(item);
            foreach (var child in item.Children)
            {
                ExpandAll(child);
            }

        }

        /// <summary>
        /// Causes tree nodes to collapse.
        /// </summary>
        /// <param name="item">Item to collapse.</param>
        /// <param name="alwaysCollapse"></param>
        public void Collapse(ITreeCollectionItem item, bool alwaysCollapse)
        {
            // Recursive calls pass false, so a descendant that is already collapsed is not walked,
            // since its children are not in the flat list.
            if ((alwaysCollapse) || (item.IsExpanded)) // Doing removals while expanding a node may cause node.IsExpanded to be set to false...
            {
                _currentlyHandling = item;
                item.IsExpanded = false;
                if (item.Children != null)
                {
                    foreach (var oldItem in item.Children)
                    {
                        // Each child row is removed, its own subtree collapsed, then detached.
                        // Dropping it from _knownItems makes a later Expand treat it as new and
                        // set its Level again. Descendants end with IsExpanded false, so
                        // re-expanding the parent shows only one level.
                        _CollectionAsList.Remove(oldItem);
                        Collapse(oldItem, false);
                        UnhandleNewItem(oldItem);
                    }
                }
                _currentlyHandling = null;
            }
        }

        /// <summary>
        /// _knownItems keeps the handler attached at most once per item.
        /// </summary>
        public void HandleNewItem(ITreeCollectionItem item)
        {
            if (_knownItems.Contains(item))
                return;
            item.PropertyChanged += Item_PropertyChanged;
            _knownItems.Add(item);
        }
        private void UnhandleNewItem(ITreeCollectionItem item)
        {
            if (!_knownItems.Contains(item))
                return;
            item.PropertyChanged -= Item_PropertyChanged;
            _knownItems.Remove(item);
        }

        /// <summary>
        /// Expands all the items in Tree to lowest level.
        /// </summary>
        public void ExpandAll()
        {
            // A null level removes the depth limit.
            ExpandToLevel((Collection.Where(o => o.Level == 0).ToList()), null);
        }
        /// <summary>
        /// Expands to a given <paramref name="level"/>.
        /// </summary>
        /// <param name="level">Level to expand to, where level 0 is root level.</param>
        public void ExpandToLevel(int level)
        {
            ExpandToLevel((Collection.Where(o => o.Level == 0).ToList()), level);
        }

        /// <summary>
        /// Expands items in a given collection <paramref name="items"/> to
        /// <paramref name="level"/>, where level root level items is 0.
        /// </summary>
        /// <param name="items">Items to expand, can be all items on a given level.</param>
        /// <param name="level">Target level to expand to, where 0 is root level.</param>
        public void ExpandToLevel(IEnumerable<ITreeCollectionItem> items, int? level)
        {
            if (items == null)
                return;
            foreach (var item in items)
            {
                if (item.HasChildren)
                {
                    // Example with level 1: roots at Level 0 are expanded and their children at
                    // Level 1 are collapsed if expanded, so roots and their direct children are
                    // shown.
                    if (!level.HasValue || item.Level < level)
                    {
                        if (!item.IsExpanded)
                        {
                            Expand(item);
                        }
                        // Recursion comes after Expand, which sets the children's Level used by
                        // the test above.
                        ExpandToLevel(item.Children, level);
                    }
                    else if (item.IsExpanded)
                    {
                        Collapse(item, true);
                    }
                }
            }

        }

        /// <summary>
        /// Collapses all items.
        /// </summary>
        public void CollapseAll()
        {
            // Only roots are collapsed directly; the recursion in Collapse removes every deeper
            // row.
            Collection.Where(o => o.Level == 0).ToList().ForEach(o => Collapse(o, true));
        }

        /// <summary>
        /// Gets a <see cref="ReadOnlyCollection{ITreeCollectionItem}"/> of all items
        /// currently handled by <see cref="TreeCollectionManager{T}"/>, whether visible or not in the UI.
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<ITreeCollectionItem> GetKnownItems()
        {
            // The copy comes from a HashSet, so its order is unspecified.
            return new ReadOnlyCollection<ITreeCollectionItem>(_knownItems.ToList());
        }

        /// <summary>
        /// Expands all items of Tree.
        /// </summary>         
        public RelayCommand ExpandAllCommand
        {
            get
            {
                // Created once on first access; the caption is translated at that moment, with the
                // English text as fallback.
                return _expandAllCommand ??
                    (_expandAllCommand = new RelayCommand(ExpandAllCommandExecuted, ExpandAllCommandCanExecute, 
                                Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.Common.TreeCollectionManager.ExpandAllCommand", "Text", "Expand all"), "/Common.UI;component/Images/expand_all_16.png"));
            }
        }

        private void ExpandAllCommandExecuted(object param)
        {
            using (new OverrideCursor(Cursors.Wait))
            {
                ExpandAll();
            }
        }

        private bool ExpandAllCommandCanExecute(object param)
        {
            return true;
        }

        /// <summary>
        /// Collapse all items of Tree.
        /// </summary>    
        public RelayCommand CollapseAllCommand
        {
            get
            {
                return _collapseAllCommand ??
                    (_collapseAllCommand = new RelayCommand(CollapseAllCommandExecuted, CollapseAllCommandCanExecute, 
                                Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("Loc.Common.TreeCollectionManager.CollapseAllCommand", "Text", "Collapse all"), "/Common.UI;component/Images/collapse_all_16.png"));
            }
        }

        private void CollapseAllCommandExecuted(object param)
        {
            using (new OverrideCursor(Cursors.Wait))
            {
                CollapseAll();
            }
        }

        private bool CollapseAllCommandCanExecute(object param)
        {
            return true;
        }
    }
}
