/*
 * Finds which element visuals lie under a point and caches them for later queries. TestForVisuals
 * converts a view point to canvas space, then tests either the visuals in the spatial-grid cell
 * under the point or every element visual in the editor. Each visual passes a bounds check, then a
 * perimeter test chosen by its PerimeterType; complex perimeters fall back to Direct2D geometry
 * hit tests. Results are stored in _hitTestedVisuals, which HitTestedElements and
 * GetClosestElement read, so TestForVisuals must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Imaging
{
    /// <summary>
    /// A helper class that facilitates hit-testing renderable elements.
    /// </summary>
    public class VisualHitTester
    {
        #region Private Variables
        /// <summary>
        /// Scales the geometry flattening tolerance so curved shapes are tested with a coarser
        /// approximation than they are drawn with.
        /// </summary>
        private const float StrokeWidthToleranceMultiplier = 10f;
        private readonly IEditor _editor;
        /// <summary>
        /// Result of the last TestForVisuals; null means no valid result, and readers treat it as
        /// empty.
        /// </summary>
        private List<ElementVisual> _hitTestedVisuals;
        /// <summary>
        /// Set while a test runs so a nested call returns at once instead of overwriting the cache
        /// midway.
        /// </summary>
        private bool _isHitTesting;
        #endregion

        #region Public Constructor(s)
        /// <summary>
        /// Constructs a new <see cref="VisualHitTester" />.
        /// </summary>
        /// <param name="editor">The editor associated with this object.</param>
        public VisualHitTester(IEditor editor)
        {
            _editor = editor ?? throw new ArgumentNullException(nameof(editor));
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns the cached list of visuals that were hit tested; otherwise, an empty list.
        /// </summary>
        public List<ElementVisual> HitTestedElements => _hitTestedVisuals ?? new List<ElementVisual>();
        #endregion

        #region Public Methods
        /// <summary>
        /// Clears the test cache.
        /// </summary>
        public void ClearCache()
        {
            // After this, HitTestedElements yields a new empty list and GetClosestElement returns
            // null.
            _hitTestedVisuals = null;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Tests a single render geometry: a cheap bounds check first, then stroke and/or fill
        /// containment according to the element's draw method.
        /// </summary>
        private static bool HitTestGeometry(Vector2 point, GeometryElement element, float scaleFactor)
        {
            if (element.Geometry == null || element.Geometry.IsDisposed)
            {
                return false;
            }

            var hitTestBounds = element.Bounds;

            // A perfectly vertical or horizontal line has zero-width or zero-height bounds that
            // nothing could fall inside, so that side is widened by 3 before the bounds test.
            if (Math.Abs(hitTestBounds.Width) < 0.001)
            {
                hitTestBounds.Inflate(3, 0);
            }
            if (Math.Abs(hitTestBounds.Height) < 0.001)
            {
                hitTestBounds.Inflate(0, 3);
            }

            if (!hitTestBounds.Contains(point))
            {
                return false;
            }

            // Stroke width and tolerance are divided by the viewer scale; e.g. a stroke of 2 at
            // scale 4 is tested as 0.5, and a geometry tolerance of 0.25 becomes 10 × 0.25 / 4 =
            // 0.625.
            var strokeWidth = element.StrokeWidth / scaleFactor;
            var flatteningTolerance = StrokeWidthToleranceMultiplier * element.Geometry.FlatteningTolerance / scaleFactor;

            switch (element.DrawMethod)
            {
                case GeometryDrawMethod.Stroked:
                    return element.Geometry.StrokeContainsPoint(point, strokeWidth, element.StrokeStyle, null, flatteningTolerance);
                case GeometryDrawMethod.Filled:
                    return element.Geometry.FillContainsPoint(point, null, flatteningTolerance);
                // The stroke is tested first; a point that misses the outline can still hit the
                // fill.
                case GeometryDrawMethod.FilledAndStroked:
                    {
                        if (element.Geometry.StrokeContainsPoint(point, strokeWidth, element.StrokeStyle, null, flatteningTolerance))
                        {
                            return true;
                        }
                        return element.Geometry.FillContainsPoint(point, null, flatteningTolerance);
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private bool HitTestElement(Vector2 point, Element element, ElementVisual visual)
        {
            // Visuals whose element has been removed from the editor are skipped even if the
            // spatial grid still holds them.
            if(!visual.IsHitTestable || !_editor.Elements.ContainsKey(element))
            {
                return false;
            }

            var visualBounds = visual.GetHitTestableBounds();
            if (!visualBounds.Contains(point.ToPoint2d()))
            {
                return false;
            }

            switch (visual.PerimeterType)
            {
                // The circle is inscribed in the bounds: width 20 gives radius 10 around the
                // bounds centre.
                case ElementPerimeterType.Circle:
                    {
                        var radius = visualBounds.Width * 0.5;
                        return point.ToPoint2d().IsWithinCircle(visualBounds.Center, radius);
                    }
                // For rectangles, the bounds check above already decides the hit.
                case ElementPerimeterType.Rectangle:
                    return true;
                case ElementPerimeterType.Complex:
                    {
                        // A hit on any one geometry element of the visual's render descriptions
                        // counts as a hit on the whole visual.
                        if (visual.RenderDescriptions.Select(r => r.Element).OfType<GeometryElement>().Any(renderElement => HitTestGeometry(point, renderElement, _editor.Canvas.Viewer.ScaleFactor)))
                        {
                            return true;
                        }
                        return false; 
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void CancelHitTesting()
        {
            ClearCache();
            _isHitTesting = false;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Tests whether the specified <paramref name="point"/> is within any valid visuals in this <see cref="ImageEditor"/>.
        /// </summary>
        /// <param name="point">The point in view space, but where each point is scaled by <see cref="IRenderingCanvasViewer.ScaleFactor"/>.</param>
        public void TestForVisuals(System.Windows.Point point)
        {
            // A nested call made during a test is dropped and leaves the current cache untouched.
            if (_isHitTesting)
            {
                return;
            }

            _isHitTesting = true;

            // With no canvas, or an empty one, the cache is cleared and the flag reset, so the
            // result reads as no hits.
            if (_editor.Canvas == null)
            {
                CancelHitTesting();
                return;
            }

            var canvasBounds = _editor.Canvas.Bounds;
            if (canvasBounds.IsEmpty)
            {
                CancelHitTesting();
                return;
            }

            // Hit tests work in canvas coordinates, the space used by visual bounds and the
            // spatial grid.
            var canvasPoint = _editor.Canvas.Viewer.GetCanvasPoint(point.ToVector2());
            if (_editor.UseSpatialGridForHitTesting)
            {
                var cell = _editor.SpatialGrid.GetCell(canvasPoint.ToPoint2d());
                // A point outside every grid cell means no candidates, so the cache is cleared.
                if (cell == null)
                {
                    CancelHitTesting();
                    return;
                }

                TestForElements(cell, canvasPoint);
            }
            else
            {
                TestAllValidElements(canvasPoint);
            }
            
            _isHitTesting = false;
        }

        /// <summary>
        /// Gets the <see cref="Element"/> with the shortest distance to the specified <see cref="Point2d"/> that meets 
        /// the requirements of <paramref name="elementFunc"/>.
        /// </summary>
        /// <param name="point">The point to measure distance from.</param>
        /// <param name="elementFunc">The element query.</param>
        /// <remarks>
        /// Returns <c>null</c> if no <see cref="Element"/>s found.
        /// </remarks>
        public Element GetClosestElement(Point2d point, Func<Element, bool> elementFunc = null)
        {
            // With no cached hits, null is returned whatever the filter.
            if (_hitTestedVisuals == null || !_hitTestedVisuals.Any())
            {
                return default(Element);
            }

            Element found = null;
            var min = double.MaxValue;
            // Distance is taken from each visual's transformed location, not from its bounds, so
            // the nearest anchor wins.
            foreach (var visual in _hitTestedVisuals)
            {
                if (elementFunc != null && !elementFunc(visual.Element))
                {
                    continue;
                }
                var d = visual.TransformedLocation.DistanceTo(point);
                // Strict comparison keeps the earliest visual in cache order when two are equally
                // close.
                if (d >= min)
                {
                    continue;
                }
                min = d;
                found = visual.Element;
            }
            return found;
        }

        private void TestForElements(SpatialCell<IHitTestableVisual> cell, Vector2 canvasPoint)
        {
            // Only ElementVisual entries in the cell are tested; other hit-testable visuals stored
            // in the grid are ignored.
            _hitTestedVisuals = cell.OfType<ElementVisual>().Where(v => HitTestElement(canvasPoint, v.Element, v)).ToList();
        }

        private void TestAllValidElements(Vector2 canvasPoint)
        {
            try
            {
                // The element values are copied into an array first, so the filter runs over a
                // fixed set; null entries are skipped.
                _hitTestedVisuals = _editor.Elements.Values.ToArray().Where(v => v != null && HitTestElement(canvasPoint, v.Element, v)).ToList();
            }
            catch
            {
                // Any exception during the scan leaves the cache empty rather than holding a
                // partial result.
                ClearCache();
            }
        } 
        #endregion
    }
}
