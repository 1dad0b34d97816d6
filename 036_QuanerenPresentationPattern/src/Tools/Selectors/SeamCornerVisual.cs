/*
 * Draws a seam corner in the pattern editor as two Direct2D ellipses centred on the corner
 * position: a stroked marker that starts visible and a filled selection disc that starts hidden.
 * The constructor builds both render descriptions from the editor's brushes and point sizes, and
 * RenderDescriptions hands them out marker first. Setting IsSelected shows the disc at full
 * opacity, or hides it and resets it to the half-opacity hover level. SeamCornerStyles holds a
 * start and an end seam style as a mutable pair.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Pattern.Tools.Selectors
{
    internal class SeamCornerStyles
    {
        public SeamCornerStyles(Quaneren.Core.Entities.SeamStyle start, Quaneren.Core.Entities.SeamStyle end)
        {
            Start = start;
            End = end;
        }

        public Quaneren.Core.Entities.SeamStyle Start { get; set; }

        public Quaneren.Core.Entities.SeamStyle End { get; set; }
    }

    /// <summary>
    /// Visual element for a seam corner
    /// </summary>
    public class SeamCornerVisual
    {
        private bool _isSelected;
        private const float HoverOpacity = 0.5f;

        public SeamCornerVisual(IPatternEditor editor, SeamCorner corner)
        {
            // Editor and Corner must be assigned before the two builders run, since both builders
            // read them.
            Editor = editor ?? throw new System.ArgumentNullException(nameof(editor));
            Corner = corner ?? throw new System.ArgumentNullException(nameof(corner));
            BuildMarkerRenderDescription();
            BuildSelectionRenderDescription();
        }

        public IPatternEditor Editor { get; }

        public SeamCorner Corner { get; }

        public RenderDescription MarkerRenderDescription { get; private set; }

        public RenderDescription SelectionRenderDescription { get; private set; }

        public IEnumerable<RenderDescription> RenderDescriptions
        {
            get
            {
                yield return MarkerRenderDescription;
                yield return SelectionRenderDescription;
            }
        }

        /// <summary>
        /// Scales the editor's point sizes into ellipse radii; with a GeometryPointSize of 4, the
        /// marker radius is 6.
        /// </summary>
        public const float GeometryPointSizeMultiplier = 1.5f;

        /// <summary>
        /// The same radius is used on both axes, so the marker is a circle. It is stroked with the
        /// display-line brush, takes the remove-icon brush as its second brush, and is placed one
        /// z-order step above geometry points.
        /// </summary>
        private void BuildMarkerRenderDescription()
        {
            // Some shortcuts
            int editorBrushId = Editor.Brushes.Common[PatternBrush.DisplayLine];
            int secondaryRedBrushId = Editor.Brushes.Common[PatternBrush.RemoveIcon];

            // Create the ellipse description
            var ellipse = new SharpDX.Direct2D1.Ellipse(((Point2d)Corner.Position).ToVector2(), Editor.GeometryPointSize * GeometryPointSizeMultiplier, Editor.GeometryPointSize * GeometryPointSizeMultiplier);

            // Create and setup the element
            var ellipseElement = new EllipseElement
            (
                ellipse,
                Matrix3x2.Identity,
                editorBrushId,
                secondaryRedBrushId,
                BasicElementFlags.None,
                GeometryDrawMethod.Stroked
            );

            MarkerRenderDescription = new RenderDescription(ellipseElement)
            {
                ZOrder = PatternRenderingZOrders.GeometryPoint + 1,
                AntialiasMode = global::SharpDX.Direct2D1.AntialiasMode.PerPrimitive
            };
        }

#pragma warning disable MEN011 // A constructor assigns a field which is not used elsewhere in the class.

        /// <summary>
        /// Uses the selection point size instead of the marker size, is filled rather than stroked,
        /// starts invisible at hover opacity, and sits one z-order step above the marker.
        /// </summary>
        private void BuildSelectionRenderDescription()
        {
            // Some shortcuts
            int editorBrushId = Editor.Brushes.Common[PatternBrush.DisplayLine];

            // Create the ellipse description
            var ellipse = new SharpDX.Direct2D1.Ellipse(((Point2d)Corner.Position).ToVector2(), Editor.GeometryPointSelectionSize * GeometryPointSizeMultiplier, Editor.GeometryPointSelectionSize * GeometryPointSizeMultiplier);

            // Create and setup the element
            var ellipseElement = new EllipseElement
            (
                ellipse,
                Matrix3x2.Identity,
                editorBrushId,
                -1,
                BasicElementFlags.None,
                GeometryDrawMethod.Filled
            )
            { Opacity = HoverOpacity };

            SelectionRenderDescription = new RenderDescription(ellipseElement)
            {
                ZOrder = PatternRenderingZOrders.GeometryPoint + 2,
                AntialiasMode = global::SharpDX.Direct2D1.AntialiasMode.PerPrimitive,
                IsVisible = false
            };
        }
#pragma warning restore MEN011 // A constructor assigns a field which is not used elsewhere in the class.

        public bool IsSelected
        {
            get => _isSelected;
            // The disc is visible only while selected. On deselect it is hidden and its opacity
            // goes back to HoverOpacity, so any code that later makes it visible without selecting
            // it gets the faded look.
            set
            {
                _isSelected = value;
                SelectionRenderDescription.IsVisible = value;
                SelectionRenderDescription.Element.Opacity = value ? 1.0f : HoverOpacity;
            }
        }
    }
}
