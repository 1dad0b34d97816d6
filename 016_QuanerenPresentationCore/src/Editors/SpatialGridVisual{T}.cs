/*
 * Builds the render descriptions that draw a spatial grid on the canvas. These are stroked lines
 * along the cell boundaries and, in every cell of each grid in AllGrids, a text label showing that
 * grid's depth. The constructor builds the whole list once, so it must run while the canvas is
 * requesting changes, and the list does not follow later changes to the grid. The top grid draws
 * all of its boundary lines, while each grid in AllGrids draws only its interior lines. Lines sit
 * one z-order step below the labels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using Canvas = Quaneren.Presentation.Core.Rendering.Canvas;

namespace Quaneren.Presentation.Core.Editors
{
    public class SpatialGridVisual<T>
    {
        private readonly Canvas _canvas;
        private readonly SpatialGrid<T> _spatialGrid;
        /// <summary>
        /// Used both for the grid lines and for the label text.
        /// </summary>
        private readonly int _brushIndex;
        private readonly int _backgroundBrushIndex;
        private readonly int? _zOrderOverride;
        private const string DefaultFontFamily = "Arial";
        private const float DefaultFontSize = 22;

        public SpatialGridVisual(Canvas canvas, SpatialGrid<T> spatialGrid, int brushIndex, int backgroundBrushIndex, int? zOrderOverride = null)
        {
            _canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
            _spatialGrid = spatialGrid ?? throw new ArgumentNullException(nameof(spatialGrid));
            _brushIndex = brushIndex;
            _backgroundBrushIndex = backgroundBrushIndex;
            _zOrderOverride = zOrderOverride;

            // The null checks and field assignments run before this test, but it still throws
            // before any text element is built against the canvas.
            if (!canvas.IsRequestingChanges)
            {
                throw new InvalidOperationException("The creation of a spatial grid visual must be done as a request changes parameter.");
            }

            // ToList runs the lazy iterator here, once, so every element is created while the
            // canvas is requesting changes. The property then returns those same objects on every
            // read.
            RenderDescriptions = BuildRenderDescriptions().ToList().AsReadOnly();
        }

        public ReadOnlyCollection<RenderDescription> RenderDescriptions { get; }

        private RenderDescription BuildRenderDescription(Vector2 a, Vector2 b, int brushIndex)
        {
            return new RenderDescription(
                                         new GeometryElement(
                                                             LineBuilder.Make(a, b, 0),
                                                             brushIndex,
                                                             BasicElementFlags.None,
                                                             GeometryDrawMethod.Stroked,
                                                             1,
                                                             GeometryStrokeWidthOptions.UseStrokeWidthFromView),
                                         null)
                   {
                       // Lines always sit one step below the labels built in
                       // BuildTextRenderDescription, so the labels draw over them.
                       AntialiasMode = AntialiasMode.PerPrimitive,
                       ZOrder = _zOrderOverride.HasValue ? _zOrderOverride.Value - 1 : -2
                   };
        }

        private IEnumerable<RenderDescription> BuildRenderDescriptions(SpatialGrid<T> spatialGrid, int brushIndex, bool skipBounds = false)
        {
            // For Rows 3, CellHeight 10 and Min.Y 0, lines are drawn at y = 0, 10, 20 and 30. With
            // skipBounds, only y = 10 and 20 are drawn, which leaves the outer edges to the
            // enclosing grid.
            int start = skipBounds ? 1 : 0;
            int rowEnd = skipBounds ? spatialGrid.Rows - 1 : spatialGrid.Rows;
            int columnEnd = skipBounds ? spatialGrid.Columns - 1 : spatialGrid.Columns;

            for (var row = start; row <= rowEnd; row++)
            {
                // Each horizontal line spans the full width of the bounds, from Min.X to Min.X +
                // Width.
                var y = (float)(spatialGrid.Bounds.Min.Y + (row * spatialGrid.CellHeight));
                var a = new Vector2((float)spatialGrid.Bounds.Min.X, y);
                var b = new Vector2((float)(spatialGrid.Bounds.Min.X + spatialGrid.Bounds.Width), y);

                yield return BuildRenderDescription(a, b, brushIndex);
            }

            // Here the loop variable row counts column boundaries and gives the vertical lines,
            // each spanning the full height of the bounds.
            for (var row = start; row <= columnEnd; row++)
            {
                var x = (float)(spatialGrid.Bounds.Min.X + (row * spatialGrid.CellWidth));
                var a = new Vector2(x, (float)spatialGrid.Bounds.Min.Y);
                var b = new Vector2(x, (float)(spatialGrid.Bounds.Min.Y + spatialGrid.Bounds.Height));

                yield return BuildRenderDescription(a, b, brushIndex);
            }
        }

        private RenderDescription BuildTextRenderDescription(string text, Point2d position)
        {
            var description = new RenderDescription(
                                                    new TextElement(
                                                                    _canvas,
                                                                    Matrix3x2.Translation(position.ToVector2()),
                                                                    text,
                                                                    DefaultFontFamily,
                                                                    DefaultFontSize,
                                                                    _brushIndex,
                                                                    BasicElementFlags.Scaled | BasicElementFlags.TranslationVectorOnly,
                                                                    FontWeight.Normal,
                                                                    FontStyle.Normal,
                                                                    TextElementHorizontalAlignment.Center,
                                                                    TextElementVerticalAlignment.Center)
                                                    {
                                                        // The label sits on a patch filled with the
                                                        // background brush and padded by (3, 2), so it stays
                                                        // readable over the lines.
                                                        BackgroundFlags = TextElementBackgroundFlags.Filled,
                                                        BackgroundFillBrush = _backgroundBrushIndex,
                                                        BackgroundPadding = new Vector2(3, 2)
                                                    },
                                                    null);

            description.AntialiasMode = AntialiasMode.PerPrimitive;
            // Labels take the override itself, or -1, which is one step above the lines.
            description.ZOrder = _zOrderOverride ?? -1;

            return description;
        }

        /// <summary>
        /// Yields the top grid's full set of lines first. Then, for each grid in AllGrids, it
        /// yields that grid's cell labels followed by its interior lines.
        /// </summary>
        private IEnumerable<RenderDescription> BuildRenderDescriptions()
        {
            // Render each subdivision and label it with the depth.
            foreach (var description in BuildRenderDescriptions(_spatialGrid, _brushIndex))
            {
                yield return description;
            }

            foreach (var spatialGrid in _spatialGrid.AllGrids)
            {
                for (var i = 0; i < spatialGrid.Rows; ++i)
                {
                    for (var j = 0; j < spatialGrid.Columns; ++j)
                    {
                        // Cell centre as an offset from Bounds.Min. For j = 2 and CellWidth 10, x
                        // = 20 + 5 = 25.
                        var x = (j * spatialGrid.CellWidth) + (spatialGrid.CellWidth / 2);
                        var y = (i * spatialGrid.CellHeight) + (spatialGrid.CellHeight / 2);
                        var position = spatialGrid.Bounds.Min + new Point2d(x, y);
                        // The depth is formatted with the invariant culture, so the label text
                        // does not depend on the user's locale.
                        yield return BuildTextRenderDescription(spatialGrid.Depth.ToString(CultureInfo.InvariantCulture), position);
                    }
                }

                // Render subdivisions without rendering the grid bounds lines.
                foreach (var description in BuildRenderDescriptions(spatialGrid, _brushIndex, true))
                {
                    yield return description;
                }
            }
        }
    }
}
