using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    /// <summary>
    /// Marker state with no members; its type alone identifies the change-point step.
    /// </summary>
    public class DuplicateToolChangePointState : State
    {
        // This emptiness is intentional
    }
}
