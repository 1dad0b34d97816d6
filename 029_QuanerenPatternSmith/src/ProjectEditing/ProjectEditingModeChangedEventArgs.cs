/*
 * Event data holding the editing mode before and after a change, with both values fixed when the
 * object is created.
 */
using Quaneren.PatternSmith.ProjectEditing;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public class ProjectEditingModeChangedEventArgs
    {
        public ProjectEditingModeChangedEventArgs(EditingMode previousMode, EditingMode currentMode)
        {
            PreviousMode = previousMode;
            CurrentMode = currentMode;
        }

        public EditingMode PreviousMode { get; }
        public EditingMode CurrentMode { get; }
    }
}
