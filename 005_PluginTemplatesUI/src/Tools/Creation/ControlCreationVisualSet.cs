/*
 * Groups a template point visual with its two adjacent entity visuals so that a creation tool can
 * change their availability state as one unit. SetVisualState passes the new state to all three
 * members without rendering, then renders the canvas at most once, as renderOption asks.
 */
using System;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering.Elements;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Tools.Creation
{
    public class ControlCreationVisualSet : IAvailabilityStateVisual, IHitTestableVisual
    {
        private readonly IEditor _editor;
        public ControlCreationVisualSet(IEditor editor, EntityVisual adjacentVisual1, EntityVisual adjacentVisual2, TemplatePointVisual point)
        {
            _editor = editor;
            AdjacentVisual1 = adjacentVisual1;
            AdjacentVisual2 = adjacentVisual2;
            Point = point;
        }

        public EntityVisual AdjacentVisual1 { get; }

        public EntityVisual AdjacentVisual2 { get; }

        public TemplatePointVisual Point { get; }

        public bool SetVisualState(VisualAvailabilityState state, SelectionStateRenderOption renderOption)
        {
            AdjacentVisual1.SetVisualState(state, SelectionStateRenderOption.DoNotRender);
            AdjacentVisual2.SetVisualState(state, SelectionStateRenderOption.DoNotRender);
            Point.SetVisualState(state, SelectionStateRenderOption.DoNotRender);
            // Render triggers one canvas render for all three changes; any value other than the
            // two handled ones throws.
            switch (renderOption)
            {
                case SelectionStateRenderOption.Render:
                    _editor.Canvas.Render();
                    break;
                case SelectionStateRenderOption.DoNotRender:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(renderOption), renderOption, null);
            }

            // Always reports success once the members have been updated.
            return true;
        }

        /// <summary>
        /// Read from the point alone; the three members stay in the same state only when changed
        /// through this set's SetVisualState.
        /// </summary>
        public VisualAvailabilityState State => Point.State;

        public bool IsHitTestable { get; set; }

        /// <summary>
        /// The set has no render descriptions of its own, so reading this throws.
        /// </summary>
        public RenderDescriptions RenderDescriptions => throw new NotSupportedException();
    }
}
