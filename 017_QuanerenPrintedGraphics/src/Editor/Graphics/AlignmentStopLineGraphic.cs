/*
 * Draws a single vertical stop line for the alignment bar at a given x, centered on y = 0 and
 * stroked with the stop-line brush. Build registers its render description with the canvas and
 * IsVisible toggles it. Dispose removes it and clears the field, so a second Dispose does nothing.
 */
using System;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.PrintedGraphics.Editor.Graphics
{
    public class AlignmentStopLineGraphic : IDisposable
    {
        public AlignmentStopLineGraphic(IPrintedGraphicsEditor editor)
        {
            _editor = editor ?? throw new ArgumentNullException(nameof(editor));
        }

        public void Dispose()
        {
            if (_renderDescription != null)
            {
                _editor.Canvas.RemoveRenderDescription(_renderDescription);
                _renderDescription = null;
            }
        }

        public void Build(float x, float height, bool isVisible)
        {
            // The line runs from -height/2 to +height/2; for height 20 at x = 3 it goes from (3,
            // -10) to (3, 10).
            float y = -height / 2.0f;
            var geometry = LineBuilder.Make(new Point2d(x, y), new Point2d(x, y + height), 0f);
            var element = new GeometryElement(geometry, _editor.Brushes.Common[GraphicsBrush.AlignmentBarStopLine],
                BasicElementFlags.None, GeometryDrawMethod.Stroked, 1.0f, GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled);
            _renderDescription = new RenderDescription(element)
            {
                IsVisible = isVisible,
                ZOrder = GraphicsRenderingZOrders.AlignmentBar
            };
            _editor.Canvas.AddRenderDescription(_renderDescription);
        }

        public bool IsVisible
        {
            get => _renderDescription?.IsVisible ?? false;
            set
            {
                // Before Build there is no description, so setting visibility has no effect and
                // the getter reports false.
                if (_renderDescription != null)
                {
                    _renderDescription.IsVisible = value;
                }
            }
        }

        readonly IPrintedGraphicsEditor _editor;
        RenderDescription _renderDescription;
    }
}
