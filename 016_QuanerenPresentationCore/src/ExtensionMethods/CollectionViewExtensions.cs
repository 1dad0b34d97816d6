/*
 * Typed form of CollectionView.GetItemAt: it casts the item at the index to T and throws when the
 * item is not a T.
 */
using System.Windows.Data;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class CollectionViewExtensions
    {
        public static T GetItemAt<T>(this CollectionView view, int index)
        {
            return (T)view.GetItemAt(index);
        }
    }
}
