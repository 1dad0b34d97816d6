/*
 * Takes an operation with old and new items and returns a SingleActionOperation.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.UndoRedo
{
    public delegate SingleActionOperation<T> SingleActionFunction<T>(
        SingleActionOperation<T> operation, T oldItem, T newItem);
}
