/*
 * Drags the selected separators by moving a rendered bitmap of them, not the elements themselves.
 * Each Execute tries to start a drag and then tries to continue one. Starting needs a selection
 * made only of separators that all share one orientation. The separator drag state is installed
 * only in the bitmap-render callback, and the continuing step does nothing until that state
 * exists.
 */
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Editor.States;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.PrintedGraphics.Editor.Actions
{
    /// <summary>
    /// An <see cref="ElementsAction"/> which drags selected separators based on the drag action condition.
    /// </summary>
    public sealed class DragSeparators : Drag
    {
        /// <summary>
        /// Instantiates a new <see cref="DragSeparators"/> object.
        /// </summary>
        /// <param name="editor">The editor to use.</param>
        public DragSeparators(IEditor editor) : base(editor)
        {
        }

        /// <inheritdoc />
        public override string Id => nameof(DragSeparators);

        /// <inheritdoc />
        public override IEnumerable<Profile> GetProfiles()
        {
            return StandardActionInputs.GetProfilesWithNewId(nameof(Drag), Id);
        }

        private void TryBeginDragging()
        {
            if (!CanBeginDragging()) return;

            var selected = Editor.Elements.Selected.OfType<Separator>().ToList();
            // A selection that mixes separators with other elements aborts the drag.
            if (selected.Count != Editor.Elements.Selected.Count) return;

            var isFirstSeparatorVertical = selected[0].IsVertical;
            // Every separator must match the first one's orientation, so one vertical plus one
            // horizontal returns without dragging.
            for (var i = 1; i < selected.Count; i++)
            {
                if (selected[i].IsVertical != isFirstSeparatorVertical)
                {
                    return;
                }
            }

            var descriptions = selected.SelectMany(s => Editor.Elements[s].RenderDescriptions).ToList();
            Editor.Canvas.BeginBitmapRendering(
                GenerateBitmapOption.BackgroundAndForeground,
                descriptions,
                BitmapGridConfiguration.Foreground3,
                d =>
                {
                    // The state keeps the click point and the orientation, so the displacement can
                    // be computed along a single axis.
                    Editor.CurrentState = new States.DragSeparators(Editor.InputEventManager.ClickPoint, isFirstSeparatorVertical, d);
                    // Vertical separators move left and right, so they get the west-east sizing
                    // cursor.
                    Editor.View.Cursor = isFirstSeparatorVertical ? Cursors.SizeWE : Cursors.SizeNS;
                });
        }

        private void TryDraggingElements()
        {
            if (!(Editor.CurrentState is States.DragSeparators state)) return;
            // Once the tracked point leaves the canvas bounds, control passes to DoDragDrop
            // instead of moving the bitmap.
            if (!Editor.Canvas.Bounds.Contains(Editor.Canvas.GetCanvasPoint(Editor.InputEventManager.TrackedPoint).ToVector2()))
            {
                DoDragDrop();
                return;
            }

            // Only the bitmap's transform changes, and the separator elements are left untouched.
            state.BitmapDescription.Transform = Matrix3x2.Translation(state.GetDisplacement(Editor.InputEventManager.TrackedPoint));
            Editor.Canvas.Render();
        }

        /// <inheritdoc />
        public override void Execute(ProfileData data)
        {
            TryBeginDragging();
            TryDraggingElements();
        }
    }
}
