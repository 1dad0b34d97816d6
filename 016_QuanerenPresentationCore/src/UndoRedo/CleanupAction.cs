/*
 * Callback that takes a single Operation and returns nothing, used for cleanup.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.UndoRedo
{
    public delegate void CleanupAction(Operation operation);
}
