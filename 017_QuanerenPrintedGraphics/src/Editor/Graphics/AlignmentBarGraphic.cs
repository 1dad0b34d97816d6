/*
 * Draws one filled rectangle over a horizontal range, centered vertically on y = 0, with the
 * alignment-fail brush at the alignment-bar z-order. Build creates the render description and
 * registers it with the canvas. Afterwards IsVisible and Brush change it in place, and Dispose
 * removes it from the canvas and clears the field.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using System;
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.PrintedGraphics.Editor.Graphics
{
    public class AlignmentBarGraphic : IDisposable
    {
        public AlignmentBarGraphic(IPrintedGraphicsEditor editor)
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

        public void Build(float start, float end, float height, bool isVisible)
        {
            int brush = _editor.Brushes.Common[GraphicsBrush.AlignmentFailBar];

            float x = start;
            // The rectangle is centered on y = 0: for height 10 it runs from y = -5 to y = 5.
            float y = -height / 2.0f;
            float width = end - start;

            var bounds = new RectangleF(x, y, width, height);
            var element = new GeometryElement(new RectangleGeometry(ResourceManager.Direct2DFactory, bounds),
                brush, BasicElementFlags.None, GeometryDrawMethod.Filled, 1.0f, GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled);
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
                // Before Build there is nothing to show or hide, so the setter does nothing.
                if (_renderDescription != null)
                {
                    _renderDescription.IsVisible = value;
                }
            }
        }

        /// <summary>
        /// Reads and writes the fill brush index of the built rectangle. Unlike IsVisible, it needs
        /// Build to have run, because it uses the render description directly with no null check.
        /// </summary>
        public int Brush
        {
            get => ((GeometryElement)_renderDescription.Element).Brush;
            set => ((GeometryElement)_renderDescription.Element).Brush = value;
        }
        
        readonly IPrintedGraphicsEditor _editor;
        RenderDescription _renderDescription;

    }
}
