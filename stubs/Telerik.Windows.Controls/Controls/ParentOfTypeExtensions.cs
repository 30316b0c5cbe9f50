// Stand-in for Telerik UI for WPF's tree-walking extensions (ParentOfType, ChildrenOfType), which no registry here serves.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Walks the visual tree (the logical tree where an element has no visual parent).
    /// </summary>
    public static class ParentOfTypeExtensions
    {
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
                return null;
            for (var parent = GetParent(element); parent != null; parent = GetParent(parent))
            {
                if (parent is T typed)
                    return typed;
            }
            return null;
        }

        public static T GetVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.ParentOfType<T>();
        }

        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
                yield break;
            var pending = new Queue<DependencyObject>();
            pending.Enqueue(element);
            while (pending.Count > 0)
            {
                var current = pending.Dequeue();
                int count = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(current) : 0;
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is T typed)
                        yield return typed;
                    pending.Enqueue(child);
                }
            }
        }

        public static T FindChildByType<T>(this DependencyObject element) where T : DependencyObject
        {
            foreach (var child in element.ChildrenOfType<T>())
                return child;
            return null;
        }

        internal static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = null;
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                parent = VisualTreeHelper.GetParent(element);
            if (parent == null && element is FrameworkElement fe)
                parent = fe.Parent ?? fe.TemplatedParent;
            if (parent == null && element is FrameworkContentElement fce)
                parent = fce.Parent;
            return parent;
        }
    }
}
