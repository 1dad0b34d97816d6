/*
 * Shows the selected patterns following the mouse as a bitmap preview. Once a StickyDrag has
 * passed its pattern interval and the pointer has moved at least the threshold, the selected
 * patterns' render descriptions are drawn into a bitmap. The DragPatterns state is created in the
 * completion callback, and later moves only translate that bitmap. Pattern locations are not
 * changed here. Leaving the view turns the drag into a drag-and-drop of the selection.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.DragDropFramework;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Actions.Reports;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class DragPatterns : Action
    {
        public DragPatterns(IEditor editor) : base(editor)
        {
        }

        public override string Id => "Drag";

        private void DoDragDrop()
        {
            Canvas.EndBitmapRendering();
            View.ReleaseMouseCapture();
            View.Cursor = null;
            // With the state back at None, CommitDraggedPatterns will not apply this drag on
            // release.
            CurrentState = new None();
            var data = new PatternDragAndDropData(Patterns.Selected);
            var result = DragDropWrapper.SafeDoDragDrop(View, data, DragDropEffects.Copy);
            if (result != DragDropEffects.Copy)
            {
                data.Cleanup();
                return;
            }
            // After a copy drop the selection is cleared, and then OnSelectedLocationsChanged is
            // called.
            TogglePatternSelectionState(Patterns.Selected, new DeselectAllPatternsReport(Patterns.Selected));
            OnSelectedLocationsChanged();
        }

        private const double DisplacementThreshold = 1.0;

        private void TryBeginDragging()
        {
            if (!(CurrentState is States.StickyDrag state) || !state.HasPatternIntervalElapsed || Patterns.Selected.Count == 0)
            {
                return;
            }

            // One selected pattern with variables applied blocks the whole drag, and only the
            // status is set.
            if (Patterns.Selected.Any(p => Patterns[p].VariablesApplied))
            {
                Status = Resources.NoMovingAppliedPatternsStatus;
                return;
            }

            var displacement = InputEventManager.TrackedPoint - InputEventManager.ClickPoint;
            if (displacement.Length < DisplacementThreshold)
            {
                return;
            }
            // The bitmap covers every render description of every selected pattern.
            var renderDescriptions = Patterns.Selected.SelectMany(p => Patterns[p].AllRenderDescriptions).ToList();
            Editor.Canvas.BeginBitmapRendering(GenerateBitmapOption.BackgroundAndForeground, renderDescriptions, BitmapGridConfiguration.Foreground3, 
                bd =>
                {
                    // The drag state and cursor are set in the callback, once the bitmap
                    // description exists.
                    CurrentState = new States.DragPatterns(InputEventManager.ClickPoint, bd);
                    View.Cursor = Cursors.SizeAll;
                });
        }

        private void TryDraggingPatterns()
        {
            if (!(CurrentState is States.DragPatterns state))
            {
                return;
            }
            if (IsOutsideView(InputEventManager.TrackedPoint))
            {
                DoDragDrop();
                return;
            }
            // The displacement is taken from the original click point, not from the last move, so
            // each move sets an absolute translation.
            state.BitmapDescription.Transform = SharpDX.Matrix3x2.Translation(state.GetDisplacement(InputEventManager.TrackedPoint));
            Canvas.Render();
        }

        public override void Execute(ProfileData data)
        {
            TryBeginDragging();
            TryDraggingPatterns();
        }
    }
}
