/*
 * Takes an operation, an item, and the last and next actions, and returns a DualActionOperation.
 */
using System;
using System.Windows;

namespace Quaneren.Presentation.Core.UndoRedo
{
    public delegate DualActionOperation<T> DualActionFunction<T>(
        DualActionOperation<T> operation, T item, Action<T> lastAction, Action<T> nextAction);
}
