/*
 * Runs a marker drag in the editor. Each execution first tries to start a drag: it renders the
 * selected elements into a bitmap and, in the render callback, switches the editor into the
 * DragMarkers state. While that state is active, it moves the bitmap with the pointer and
 * re-renders the canvas. If the pointer leaves the canvas bounds, the drag is handed to DoDragDrop
 * instead.
 */
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using Plugin.HideShot.Editor.States;
using SharpDX;
using System.Linq;
using System.Windows.Input;

namespace Plugin.HideShot.Editor.Actions
{
    public sealed class DragMarkers : Drag
    {
        public DragMarkers(IEditor editor) : base(editor)
        {
        }

        public override string Id { get; } = "Drag";

        private void TryBeginDragging()
        {
            if (!CanBeginDragging())
            {
                return;
            }

            // Flattens the render descriptions of every selected element into one list, so the
            // bitmap is built from the selection's visuals.
            var visibleDescriptions = Editor.Elements.Selected.SelectMany(
                p => Editor.Elements[p].RenderDescriptions).ToList();
            Editor.Canvas.BeginBitmapRendering(
                GenerateBitmapOption.BackgroundAndForeground, visibleDescriptions,
                BitmapGridConfiguration.Foreground3,
                d =>
                {
                    // The state keeps the description from the callback so later moves can change
                    // its transform, and keeps the click point to measure displacements from.
                    Editor.CurrentState = new States.DragMarkers(Editor.InputEventManager.ClickPoint, d);
                    Editor.View.Cursor = Cursors.SizeAll;
                });
        }
        
        private void TryDraggingElements()
        {
            if (!(Editor.CurrentState is States.DragMarkers drag))
            {
                return;
            }

            // The tracked point is converted to canvas coordinates before the bounds test, so both
            // sides are in the same space.
            if (!Editor.Canvas.Bounds.Contains(Editor.Canvas.GetCanvasPoint(
                Editor.InputEventManager.TrackedPoint).ToVector2()))
            {
                DoDragDrop();
                return;
            }
            
            // The transform is replaced, not combined, so it holds the whole displacement from the
            // start point rather than a per-move step.
            drag.BitmapDescription.Transform = Matrix3x2.Translation(drag.GetDisplacement(Editor.InputEventManager.TrackedPoint));
            Editor.Canvas.Render();
        }

        public override void Execute(ProfileData data)
        {
            TryBeginDragging();
            TryDraggingElements();
        }
    }
}
