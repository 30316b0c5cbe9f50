using System.Collections;

namespace Common.UI.Collections
{
    /// <summary>
    /// A collection that takes many items in one change, raising one notification for them.
    /// </summary>
    public interface IRangeCollection
    {
        void AddRange(IEnumerable items);

        void RemoveRange(IEnumerable items);

        /// <summary>Removes the one set and adds the other, as one change.</summary>
        void AddRemoveRange(IEnumerable itemsToRemove, IEnumerable itemsToAdd);
    }
}
