using System.Collections.Generic;

namespace Common.Utils.Misc
{
    /// <summary>
    /// A tree node: an item with the nodes below it.
    /// </summary>
    public class ItemContainer<T>
    {
        public ItemContainer(T parent, List<ItemContainer<T>> children = null)
        {
            Parent = parent;
            Children = children ?? new List<ItemContainer<T>>();
        }

        public T Parent { get; }

        public List<ItemContainer<T>> Children { get; }
    }
}
