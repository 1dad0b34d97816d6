/*
 * Runs a WPF drag-and-drop operation and turns any exception thrown during it into
 * DragDropEffects.None, so callers get an effect value instead of an exception.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.DragDropFramework
{
    public static class DragDropWrapper
    {
        public static DragDropEffects SafeDoDragDrop(DependencyObject dragSource, object data, DragDropEffects allowedEffects)
        {
            try
            {
                return DragDrop.DoDragDrop(dragSource, data, allowedEffects);
            }
            catch
            {
                return DragDropEffects.None;
            }
        }
    }
}
