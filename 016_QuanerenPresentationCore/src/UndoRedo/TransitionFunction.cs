/*
 * Takes a transition operation and an item and returns a TransitionOperation of T.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.UndoRedo
{
    public delegate TransitionOperation<T> TransitionFunction<T>(TransitionOperation<T> operation, T item);
}
