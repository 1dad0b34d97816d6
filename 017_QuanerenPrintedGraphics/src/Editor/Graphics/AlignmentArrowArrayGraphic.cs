/*
 * Draws a vertical column of small filled triangles, all pointing the same way, for the alignment
 * bar on the editor canvas. Build creates one render description per arrow and registers each with
 * the canvas. It also keeps them in a list, so IsVisible can toggle them together and Dispose can
 * take them off the canvas again.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.PrintedGraphics.Editor.Graphics
{
    public class AlignmentArrowArrayGraphic : IDisposable
    {
        public AlignmentArrowArrayGraphic(IPrintedGraphicsEditor editor)
        {
            _editor = editor ?? throw new ArgumentNullException(nameof(editor));
        }

        public void Dispose()
        {
            // Dispose removes the arrows from the canvas and clears the list, so a second call
            // does nothing.
            if (_renderDescriptions != null)
            {
                _editor.Canvas.RemoveRenderDescriptions(_renderDescriptions);
                _renderDescriptions = null;
            }
        }

        /// <summary>
        /// A triangle with its tip at (-6, 0) and a 12-unit tall base on the y axis; Build moves it
        /// to each arrow position.
        /// </summary>
        static readonly Point2d[] LeftArrowPoints =
        {
            new Point2d(0.0, 6.0),
            new Point2d(-6.0, 0.0),
            new Point2d(0.0, -6.0)
        };

        static readonly Point2d[] RightArrowPoints =
        {
            new Point2d(0.0, 6.0),
            new Point2d(6.0, 0.0),
            new Point2d(0.0, -6.0)
        };

        static IReadOnlyList<Point2d> GetPoints(AlignmentArrowDirection direction)
        {
            switch (direction)
            {
                case AlignmentArrowDirection.Left:
                    // A new list is returned, so the shared static arrays cannot be changed
                    // through the result.
                    return LeftArrowPoints.ToList().AsReadOnly();
                case AlignmentArrowDirection.Right:
                    return RightArrowPoints.ToList().AsReadOnly();
                default:
                    throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
        }

        public void Build(float x, float y, float height, AlignmentArrowDirection direction, int count, bool isEndsRemoved, bool isVisible)
        {
            // Arrows always should be an odd count, but they may have the end(s) removed
            int nativeCount = isEndsRemoved ? count + 2 : count;

            // One geometry is shared by all arrows, and each arrow wraps it in its own
            // TransformedGeometry.
            var arrowGeometry = PolylineBuilder.Make(GetPoints(direction));

            // With ends removed, count + 2 slots are laid out and the first and last are skipped.
            // For count 3, height 8 and ends removed: nativeCount is 5, deltaY is 8 / 4 = 2, and
            // arrows go at y + 2, y + 4 and y + 6, keeping the spacing they would have with the
            // ends present.
            int iStart = isEndsRemoved ? 1 : 0;
            int iEnd = isEndsRemoved ? nativeCount - 1 : nativeCount;

            _renderDescriptions = new List<RenderDescription>();

            for (int i = iStart; i < iEnd; i++)
            {
                float deltaY = height / (nativeCount - 1);
                var transform = Matrix3x2.Translation(x, y + deltaY * i);

                var renderDescription = new RenderDescription(
                    new GeometryElement(new TransformedGeometry(ResourceManager.Direct2DFactory, arrowGeometry, transform), _editor.Brushes.Common[GraphicsBrush.AlignmentBarArrow],
                        BasicElementFlags.None, GeometryDrawMethod.Filled, 1.0f, GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled))
                {
                    IsVisible = isVisible,
                    ZOrder = GraphicsRenderingZOrders.AlignmentBar
                };
                _renderDescriptions.Add(renderDescription);
                _editor.Canvas.AddRenderDescription(renderDescription);
            }

        }

        public bool IsVisible
        {
            // Reports the first arrow's visibility, and false before Build or when Build made no
            // arrows.
            get => _renderDescriptions?.FirstOrDefault()?.IsVisible ?? false;
            set => _renderDescriptions?.ForEach(d => d.IsVisible = value);
        }

        readonly IPrintedGraphicsEditor _editor;
        List<RenderDescription> _renderDescriptions;
    }
}
