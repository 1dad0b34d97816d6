using System;
using System.Windows;
using System.Windows.Media;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Walks the element trees. Going up, the visual parent is taken, or the logical parent where
    /// there is no visual one (the root of a popup), so a search can leave a popup.
    /// </summary>
    public static class VisualContentHelper
    {
        private static DependencyObject GetParent(DependencyObject element)
        {
            var parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(element)
                : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }

        /// <summary>
        /// The nearest ancestor of type T, starting with the element itself; null if none.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var current = element; current != null; current = GetParent(current))
            {
                if (current is T result)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Whether parent is the element itself or one of its ancestors.
        /// </summary>
        public static bool HasParent(this DependencyObject element, DependencyObject parent)
        {
            for (var current = element; current != null; current = GetParent(current))
            {
                if (ReferenceEquals(current, parent))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The nearest ancestor of type T that lies inside an ancestor of the given type; null when
        /// there is no such ancestor, or when no element of parentType encloses it.
        /// </summary>
        public static T FindAncestorInParent<T>(DependencyObject element, Type parentType) where T : DependencyObject
        {
            var ancestor = FindAncestor<T>(element);
            if (ancestor == null || parentType == null)
            {
                return ancestor;
            }

            for (var current = GetParent(ancestor); current != null; current = GetParent(current))
            {
                if (parentType.IsInstanceOfType(current))
                {
                    return ancestor;
                }
            }

            return null;
        }

        /// <summary>
        /// The first descendant of type T in the visual tree, breadth first; null if none.
        /// </summary>
        public static T FindChild<T>(DependencyObject element) where T : DependencyObject
        {
            if (element == null)
            {
                return null;
            }

            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                var count = VisualTreeHelper.GetChildrenCount(current);
                for (var i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is T result)
                    {
                        return result;
                    }

                    queue.Enqueue(child);
                }
            }

            return null;
        }
    }
}
