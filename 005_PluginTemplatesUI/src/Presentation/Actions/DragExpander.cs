/*
 * Drags an expander control of the single selected pattern along its axis as the mouse moves. Each
 * move first tries to turn a StickyDrag into a DragExpander state, then updates that state in the
 * same call, so the move that crosses the threshold already places the expander. An update
 * rebuilds the expander's render descriptions at the pointer's fraction of the pattern bounds and
 * swaps them into the canvas. If the pointer leaves the view, the drag becomes a drag-and-drop of
 * the selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.DragDropFramework;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Actions.Reports;
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Utilities;
using Plugin.Templates.UI.Extensions;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class DragExpander : Action
    {
        public DragExpander(IEditor editor) : base(editor)
        {
        }

        /// <summary>
        /// This is the minimum pointer travel from the click point. A move to (10.5, 10.5) after a
        /// click at (10, 10) is about 0.71 and starts nothing, while (11, 10) is exactly 1.0 and
        /// passes.
        /// </summary>
        public static readonly double DisplacementThreshold = 1.0;

        public override string Id => "DragExpander";

        public override IEnumerable<Profile> GetProfiles()
        {
            yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
        }

        private void DoDragDrop(States.DragExpander state)
        {
            // The expander visuals stored on the pattern replace the preview ones, so the pattern
            // shows its unmoved expander during the drag-and-drop.
            Canvas.ReplaceRenderDescriptions(state.RenderDescriptions, GetSelectedPattern().ControlVisuals.Expanders[state.Expander].RenderDescriptions, false);
            View.ReleaseMouseCapture();
            View.Cursor = null;
            // The editor is set to idle before the drag-and-drop call, so it stays idle whatever
            // the drop does.
            CurrentState = new None();
            var data = new PatternDragAndDropData(Patterns.Selected);
            var result = DragDropWrapper.SafeDoDragDrop(View, data, DragDropEffects.Copy);
            // Any result other than a copy discards the drag data and keeps the selection. A copy
            // deselects every selected pattern.
            if (result != DragDropEffects.Copy)
            {
                data.Cleanup();
                return;
            }
            TogglePatternSelectionState(Patterns.Selected, new DeselectAllPatternsReport(Patterns.Selected));
        }

        private void TryBeginDragging()
        {
            // Dragging starts only from StickyDrag once its control interval has elapsed.
            if (!(CurrentState is States.StickyDrag state) || !state.HasControlIntervalElapsed)
            {
                return;
            }
            var displacement = InputEventManager.TrackedPoint - InputEventManager.ClickPoint;
            // Exactly one selected pattern is required, because GetSelectedPattern reads
            // Patterns.Selected[0].
            if (Patterns.Selected.Count != 1 || displacement.Length < DisplacementThreshold)
            {
                return;
            }
            var control = HitTester.HitTestedControls.FirstOrDefault();
            // The first hit-tested control must be an expander. The null-conditional covers an
            // empty hit list.
            if (!(control?.Control is Expander expander))
            {
                return;
            }
            // A pattern with variables applied refuses the drag: the status is shown and the state
            // falls back to hovering on the hit controls.
            if (GetSelectedPattern().VariablesApplied)
            {
                Status = Resources.NoMovingExpanders;
                CurrentState = new HoveringOnControl(HitTester.HitTestedControls);
                return;
            }
            CurrentState = new States.DragExpander(expander, control.RenderDescriptions, GetSelectedPattern().Bounds);
            SetCursor(expander.ControlType);
        }

        private void SetCursor(ControlPositionerType type)
        {
            // A horizontal expander gets the left-right cursor, a vertical one the up-down cursor,
            // and anything else the four-way cursor.
            switch (type)
            {
                case ControlPositionerType.Horizontal:
                    View.Cursor = Cursors.SizeWE;
                    break;
                case ControlPositionerType.Vertical:
                    View.Cursor = Cursors.SizeNS;
                    break;
                default:
                    View.Cursor = Cursors.SizeAll;
                    break;
            }
        }

        private Visuals.TemplatePatternVisual GetSelectedPattern()
        {
            return Patterns[Patterns.Selected[0]];
        }

        private void TryDraggingControls(ProfileData data)
        {
            if (!(CurrentState is States.DragExpander state))
            {
                return;
            }
            if (IsOutsideView(InputEventManager.TrackedPoint))
            {
                DoDragDrop(state);
                return;
            }
            var expander = state.Expander;
            var pattern = Patterns.Selected[0];
            var mousePoint = Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2());
            var bounds = GetSelectedPattern().Pattern.GetPresentationBounds();
            // The pointer, converted to canvas coordinates, is expressed as a fraction of the
            // pattern's presentation bounds along the expander's axis.
            var fraction = EngineUtilities.GetMouseFraction(expander.IsVertical(), mousePoint.X, mousePoint.Y, bounds);
            var transform = SharpDX.Matrix3x2.Translation(pattern.Location.ToVector2());
            var label = ControlVisualBuilder.GetControlLabel(Settings, expander, null);
            var brush = Brushes.Controls[TemplateBrush.Expander];
            var renderDescriptions = ControlVisualBuilder.BuildExpanderRenderDescriptions(GetVisualDependencies(), expander.IsVertical(), fraction, Canvas.Viewer.ScaleFactor, expander.Direction, pattern, transform, label, brush, true);
            // The state's previous descriptions are replaced, and the state is rebuilt with the
            // new ones so that the next move replaces these in turn.
            Canvas.ReplaceRenderDescriptions(state.RenderDescriptions, renderDescriptions, false);
            CurrentState = state.With(fraction, renderDescriptions);
            Canvas.Render();
        }

        public override void Execute(ProfileData data)
        {
            TryBeginDragging();
            TryDraggingControls(data);
        }
    }
}
