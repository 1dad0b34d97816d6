/*
 * Switches a visual between a problem state and the state it had when it was wrapped, and turns
 * hit testing off while the problem is shown.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    public class ProblemVisual
    {
        private readonly IAvailabilityStateVisual _visual;
        private readonly VisualAvailabilityState _problemState;
        private readonly VisualAvailabilityState _originalState;

        public ProblemVisual( IAvailabilityStateVisual visual, VisualAvailabilityState problemState )
        {
            _problemState = problemState;
            _visual = visual;
            // Captured once, so a state set elsewhere after construction is overwritten when the
            // problem is cleared.
            _originalState = visual.State;
        }

        public void ChangeState( bool showProblem )
        {
            // The wrapped visual must also implement IHitTestableVisual, or the cast on the next
            // line throws InvalidCastException.
            _visual.SetVisualState( showProblem ? _problemState : _originalState, SelectionStateRenderOption.DoNotRender );
            ((IHitTestableVisual)_visual).IsHitTestable = !showProblem;
        }
    }
}
