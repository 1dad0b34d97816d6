/*
 * Drags the offset of a two-point control on the single selected pattern. On a mouse move it first
 * tries to turn a StickyDrag into a DragTwoPointControl state. That state captures the control's
 * start and end points, both in pattern space and transformed by the pattern location, along with
 * the current offset. In the same call the offset is recomputed from the pointer, and rebuilt
 * render descriptions are swapped into the canvas. Leaving the view restores the pattern's stored
 * visuals and starts a drag-and-drop of the selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.DragDropFramework;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Plugin.Templates.UI.Presentation.Actions.Reports;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine.Controls;
using Plugin.Templates.UI.Extensions;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class DragTwoPointControl : Action
    {
        public DragTwoPointControl(IEditor editor) : base(editor)
        {
        }

        /// <summary>
        /// The pointer must travel at least this far from the click point before a drag starts. A
        /// move of 0.5 along one axis does nothing, while a move of 1.0 passes.
        /// </summary>
        public static readonly double DisplacementThreshold = 1.0;

        public override string Id => "DragTwoPointControl";

        public override IEnumerable<Profile> GetProfiles()
        {
            yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
        }

        private void DoDragDrop(States.DragTwoPointControl state)
        {
            // The control visuals stored on the pattern replace the preview ones before the
            // drag-and-drop.
            Canvas.ReplaceRenderDescriptions(state.RenderDescriptions, GetSelectedPattern().ControlVisuals.TwoPointControls[state.Control].RenderDescriptions, false);
            View.ReleaseMouseCapture();
            View.Cursor = null;
            CurrentState = new None();
            var data = new PatternDragAndDropData(Patterns.Selected);
            var result = DragDropWrapper.SafeDoDragDrop(View, data, DragDropEffects.Copy);
            // Only a copy drop deselects the patterns. Any other result discards the drag data.
            if (result != DragDropEffects.Copy)
            {
                data.Cleanup();
                return;
            }
            TogglePatternSelectionState(Patterns.Selected, new DeselectAllPatternsReport(Patterns.Selected));
        }

        private void TryBeginDragging()
        {
            if (!(CurrentState is States.StickyDrag state) || !state.HasControlIntervalElapsed)
            {
                return;
            }
            var displacement = InputEventManager.TrackedPoint - InputEventManager.ClickPoint;
            // Exactly one selected pattern is required, since Selected[0] is read below and in
            // GetSelectedPattern.
            if (Patterns.Selected.Count != 1 || displacement.Length < DisplacementThreshold)
            {
                return;
            }
            var control = HitTester.HitTestedControls.FirstOrDefault();
            // An empty hit list, or a first control that is not a two-point control, ends the
            // attempt without changing state.
            if (control == null)
            {
                return;
            }
            if (!(control.Control is TwoPointControl twoPoint))
            {
                return;
            }
            // A pattern with variables applied refuses the drag: the status is shown and the state
            // drops back to hovering on the hit controls.
            if (GetSelectedPattern().VariablesApplied)
            {
                Status = Resources.NoMovingTwoPointControlsStatus;
                CurrentState = new HoveringOnControl(HitTester.HitTestedControls);
                return;
            }
            var pattern = Patterns.Selected[0];
            // The start and end points are looked up by id in the pattern's template points.
            var start = pattern.TemplatePoints[twoPoint.StartPointId];
            var start2d = start.Point;
            var end = pattern.TemplatePoints[twoPoint.EndPointId];
            var end2d = end.Point;
            var transform = new Transform2d();
            transform.Translate(pattern.Location);
            // The state also keeps the brush index of the hit control, which every rebuild below
            // reuses.
            CurrentState = new States.DragTwoPointControl(InputEventManager.ClickPoint, twoPoint, control.RenderDescriptions, control.GetBrushIndex(control.Control), start2d, end2d, twoPoint.Offset, transform.Transform(start2d), transform.Transform(end2d));
            // An offset type of Vertical gets the left-right cursor, Horizontal gets the up-down
            // cursor, and any other type gets the four-way cursor.
            switch (ControlOffsetProvider.GetOffsetType(twoPoint))
            {
                case ControlPositionerType.Vertical:
                    View.Cursor = Cursors.SizeWE;
                    break;
                case ControlPositionerType.Horizontal:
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
            if (!(CurrentState is States.DragTwoPointControl state))
            {
                return;
            }
            if (IsOutsideView(InputEventManager.TrackedPoint))
            {
                DoDragDrop(state);
                return;
            }
            // The offset is derived from the pointer, the stored state and the viewer. The visuals
            // are then rebuilt from the stored start, end and brush with that offset.
            var offset = ControlOffsetProvider.GetOffset(InputEventManager.TrackedPoint.ToPoint(), state, Canvas.Viewer);
            var renderDescriptions = ControlVisualBuilder.RebuildTwoPointControlRenderDescriptions(GetVisualDependencies(), Canvas.Viewer.ScaleFactor, state.Brush, state.Start, state.End, offset, state.Control, Patterns.Selected[0]);
            Canvas.ReplaceRenderDescriptions(state.RenderDescriptions, renderDescriptions, false);
            // The new state holds these descriptions, so the next move replaces them.
            CurrentState = state.With(renderDescriptions, offset);
            Canvas.Render();
        }

        public override void Execute(ProfileData data)
        {
            TryBeginDragging();
            TryDraggingControls(data);
        }
    }
}
