/*
 * Presents the targets of a many-to-many relation as a plain collection over a source item's join
 * items. The join collection is read through a delegate on every access. A list of targets
 * projected from it is cached until the delegate returns a different collection. Add and Remove
 * change both the cached list and the join collection so the two stay in step, and new join items
 * come from the createNewJoinItem delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZALRIRO.Common.DataModel.Helpers
{
    public class ManyToManyCollection<TSourceItem, TJoinItem, TTargetItem> : ICollection<TTargetItem> where TJoinItem : class
    {
        private readonly TSourceItem _sourceItem;
        private readonly Func<TSourceItem, ICollection<TJoinItem>> _getJoinItems;
        private readonly Func<TJoinItem, TTargetItem> _getTargetItem;
        private readonly Func<TSourceItem, TTargetItem, TJoinItem> _createNewJoinItem;
        /// <summary>
        /// Last join collection seen and the targets projected from it. The second is cleared
        /// whenever the first is replaced.
        /// </summary>
        private ICollection<TJoinItem> _joinItemsTemp;
        private ICollection<TTargetItem> _targetItemsTemp;

        public ManyToManyCollection(TSourceItem sourceItem, Func<TSourceItem, ICollection<TJoinItem>> getJoinItems, Func<TJoinItem, TTargetItem> getTargetItem, Func<TSourceItem, TTargetItem, TJoinItem> createNewJoinItem)
        {
            _sourceItem = sourceItem;
            _getJoinItems = getJoinItems;
            _getTargetItem = getTargetItem;
            _createNewJoinItem = createNewJoinItem;
        }

        private ICollection<TJoinItem> JoinItems
        {
            get
            {
                var newJoinItems = _getJoinItems.Invoke(_sourceItem);
                // Equals here is object.Equals, so unless the collection type overrides it, any
                // new collection instance resets the cache, even with the same contents.
                if (!Equals(newJoinItems, _joinItemsTemp))
                {
                    _targetItemsTemp = null;
                    _joinItemsTemp = newJoinItems;
                }
                return _joinItemsTemp;
            }
        }

        /// <summary>
        /// Null when the join delegate returns null, which Count, Contains and enumeration treat as
        /// empty.
        /// </summary>
        private ICollection<TTargetItem> TargetItems => _targetItemsTemp ?? (_targetItemsTemp = JoinItems?.Select(x => _getTargetItem.Invoke(x)).ToList());

        public int Count => TargetItems?.Count ?? 0;

        public bool IsReadOnly => TargetItems.IsReadOnly;

        /// <summary>
        /// TargetItems is read first so the cache is built before the new join item is appended. In
        /// the other order, the new target would be projected into the cache and then added a
        /// second time.
        /// </summary>
        public void Add(TTargetItem targetItem)
        {
            TargetItems.Add(targetItem);
            JoinItems.Add(_createNewJoinItem.Invoke(_sourceItem, targetItem));
        }

        public bool Remove(TTargetItem targetItem)
        {
            if (TargetItems == null)
                return false;
            var result = false;
            result |= TargetItems.Remove(targetItem);
            // Removes only the first join item whose target equals the argument, found by
            // projecting each join item again.
            var joinItem = JoinItems.FirstOrDefault(x => Equals(_getTargetItem.Invoke(x), targetItem));
            if (joinItem != null)
            {
                result |= JoinItems.Remove(joinItem);
            }
            return result;
        }

        public void Clear()
        {
            TargetItems?.Clear();
            JoinItems?.Clear();
        }

        public bool Contains(TTargetItem targetItem)
        {
            return TargetItems?.Contains(targetItem) ?? false;
        }

        public void CopyTo(TTargetItem[] array, int arrayIndex)
        {
            TargetItems?.CopyTo(array, arrayIndex);
        }

        public IEnumerator<TTargetItem> GetEnumerator()
        {
            return (TargetItems ?? Enumerable.Empty<TTargetItem>()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (TargetItems ?? Enumerable.Empty<TTargetItem>()).GetEnumerator();
        }

        /// <summary>
        /// Returns the first join item for a target, or null when none matches or the join
        /// collection is null.
        /// </summary>
        public TJoinItem GetJoinItem(TTargetItem targetItem)
        {
            return JoinItems?.FirstOrDefault(x => Equals(_getTargetItem.Invoke(x), targetItem));
        }
    }
}
