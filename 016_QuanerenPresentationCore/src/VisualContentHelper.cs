using System;
using System.Windows;
using System.Windows.Media;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Searches of the visual tree.
    /// </summary>
    public static class VisualContentHelper
    {
        /// <summary>
        /// The nearest ancestor of the element that is a T, or null.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            var current = GetParent(element);

            while (current != null && !(current is T))
            {
                current = GetParent(current);
            }

            return current as T;
        }

        /// <summary>
        /// The nearest ancestor T of the element, provided that T sits inside an element of the
        /// parent type; otherwise null.
        /// </summary>
        public static T FindAncestorInParent<T>(DependencyObject element, Type parentType) where T : DependencyObject
        {
            var ancestor = FindAncestor<T>(element);

            if (ancestor == null)
            {
                return null;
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
        /// The first descendant of the element that is a T (direct children before their descendants),
        /// or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            var count = VisualTreeHelper.GetChildrenCount(parent);

            for (var i = 0; i < count; i++)
            {
                if (VisualTreeHelper.GetChild(parent, i) is T child)
                {
                    return child;
                }
            }

            for (var i = 0; i < count; i++)
            {
                var found = FindChild<T>(VisualTreeHelper.GetChild(parent, i));

                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Content elements (text runs and the like) have no visual parent, so their logical parent
        /// is taken.
        /// </summary>
        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }

            return element is Visual || element is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(element)
                : LogicalTreeHelper.GetParent(element);
        }
    }
}
