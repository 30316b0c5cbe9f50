// Stand-in for Microsoft.Xaml.Behaviors' BehaviorCollection, which no registry here serves.
using System.Collections.ObjectModel;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// The behaviors of one element: a behavior added is attached to the element, one removed is detached.
    /// </summary>
    public class BehaviorCollection : Collection<Behavior>
    {
        internal BehaviorCollection(DependencyObject owner)
        {
            AssociatedObject = owner;
        }

        public DependencyObject AssociatedObject { get; }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(AssociatedObject);
        }

        protected override void SetItem(int index, Behavior item)
        {
            this[index].Detach();
            base.SetItem(index, item);
            item.Attach(AssociatedObject);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var behavior in this)
                behavior.Detach();
            base.ClearItems();
        }
    }
}
