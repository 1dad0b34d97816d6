/*
 * Finds which template patterns and control visuals lie under a mouse point on the editor canvas.
 * TestForVisuals converts the WPF point to canvas coordinates, fetches the matching spatial grid
 * cell and tests only the visuals in that cell. It stores the hits in two lists that the HitTested
 * properties expose, so it must run before those properties are read. A missing canvas, empty
 * template bounds or a missing cell clears both lists. Looking up the cell also refreshes the
 * editor's canvas statistics with that cell's size, count and visual names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using GalaSoft.MvvmLight;
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using SharpDX;
using Templates.Engine;
using Templates.Engine.Utilities;
using Quaneren.Presentation.Core.Rendering.Spatial;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    public class VisualHitTester
    {
        /// <summary>
        /// These values are in canvas units. The multiplier scales the geometry's flattening
        /// tolerance, the inflation widens control bounds on each side, and the epsilon gives width
        /// to zero-width or zero-height shapes.
        /// </summary>
        private const float StrokeWidthToleranceMultiplier = 11.0f;
        private const float ControlBoundsInflation = 5.0f;
        private const float DefaultHitTestEpsilon = 3.0f;
        
        private readonly IEditor _editor;
        /// <summary>
        /// Null means no result. The properties then return a new empty list on each read, so items
        /// added to that list are not kept.
        /// </summary>
        private List<TemplatePattern> _hitTestedPatterns;
        private List<ControlVisual> _hitTestedControls;

        public VisualHitTester(IEditor editor)
        {
            _editor = editor ?? throw new ArgumentNullException(nameof(editor));
        }

        public List<ControlVisual> HitTestedControls => _hitTestedControls ?? new List<ControlVisual>();
        
        public List<TemplatePattern> HitTestedPatterns => _hitTestedPatterns ?? new List<TemplatePattern>();

        /// <summary>
        /// Afterwards both HitTested properties return empty lists until the next test.
        /// </summary>
        public void ClearCache()
        {
            _hitTestedPatterns = null;
            _hitTestedControls = null;
        }

        /// <summary>
        /// Performs a hit test operation against the perimeter of a template pattern.
        /// </summary>
        /// <param name="point">The point in canvas client coordinates.</param>
        private bool HitTestPattern(Vector2 point, TemplatePattern pattern)
        {
            // A pattern with no visual registered in the editor is never hit.
            if (!_editor.Patterns.ContainsKey(pattern))
                return false;

            TemplatePatternVisual visual = _editor.Patterns[pattern];
            // The bounds check is a cheap rejection before the exact geometry test, and it skips
            // disposed geometry.
            if (visual.PerimeterGeometry.IsDisposed || !visual.Bounds.Contains(point))
                return false;

            // Implement a special hit test for lines, since the Geometry.FillContainsPoint()
            // method will always return FALSE for such an action. If the pattern
            // is nothing more than a line, perform an alternative test
            RectangleF geometryBounds = ToRectangleF(visual.PerimeterGeometry.GetBounds());
            // Bounds thinner than 0.001 in either direction mark a line. Such a line is hit
            // anywhere inside the bounds of the geometry widened by a stroke width of 3.
            if (Math.Abs(geometryBounds.Width) < 0.001
                || Math.Abs(geometryBounds.Height) < 0.001)
            {
                return ToRectangleF(visual.PerimeterGeometry.GetWidenedBounds(DefaultHitTestEpsilon)).Contains(point);
            }

            return visual.PerimeterGeometry.FillContainsPoint(point);
        }

        /// <summary>
        /// Zero-size bounds are first inflated by 3 on both sides along the flat direction. The
        /// stroke test then divides stroke width and tolerance by the view scale, so the hit band
        /// stays constant on screen. For example, a stroke width of 2 at scale 4 is tested as 0.5
        /// canvas units.
        /// </summary>
        private static bool HitTestGeometry(Vector2 point, GeometryElement element, float scaleFactor)
        {
            if (element.Geometry == null || element.Geometry.IsDisposed)
                return false;

            RectangleF bounds = element.Bounds;

            if (Math.Abs(bounds.Width) < 0.001)
                bounds.Inflate(DefaultHitTestEpsilon, 0);

            if (Math.Abs(bounds.Height) < 0.001)
                bounds.Inflate(0, DefaultHitTestEpsilon);

            if (!bounds.Contains(point))
                return false;

            // Use the DirectX 2d geometry helper class to perform hit testing
            // operations based on the geometry of the selected entity
            float strokeWidth = element.StrokeWidth/scaleFactor;
            float tolerance = StrokeWidthToleranceMultiplier*element.Geometry.FlatteningTolerance/scaleFactor;

            return element.Geometry.StrokeContainsPoint(point, strokeWidth, element.StrokeStyle, Matrix3x2.Identity, tolerance);
        }


        /// <summary>
        /// Returns true at the first element whose test passes. Bypass elements are skipped, and
        /// any element type not listed throws.
        /// </summary>
        public static bool HitTestEntity(Vector2 point, EntityVisual visual, float scaleFactor)
        {
            if (!visual.IsHitTestable)
                return false;

            foreach (RenderDescription description in visual.RenderDescriptions)
            {
                RenderElement element = description.Element;

                switch (element)
                {
                    case BypassElement _:
                        continue;
                    case BitmapElement bitmap:
                        if (!bitmap.Bounds.Contains(point))
                            continue;
                        return true;
                    case EllipseElement ellipse:
                        if (!ellipse.Bounds.Contains(point))
                            continue;
                        return true;
                    case GeometryElement geometry:
                        if (!HitTestGeometry(point, geometry, scaleFactor))
                            continue;
                        return true;
                    case RectangleElement rectangle:
                        if (!rectangle.Rectangle.Contains(point))
                            continue;
                        return true;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            return false;
        }

        /// <summary>
        /// If the pattern name is not set then it is assigned 
        /// the default value of Empty Name that is localized
        /// </summary>
        private static string GetName(string patternName)
        {
            return string.IsNullOrWhiteSpace(patternName) 
                ? Quaneren.Presentation.Core.Properties.Resources.EmptyNameLabel 
                : patternName;
        }

        /// <summary>
        /// Each early exit clears both caches so results from a previous point are not left behind.
        /// </summary>
        public void TestForVisuals(System.Windows.Point point)
        {
            if (_editor.Canvas is null)
            {
                ClearCache();
                return;
            }

            // With no template bounds there is nothing to test against.
            RectangularBounds roll = TemplatesEditor.GetBounds(_editor.TemplateDefinition.Template);
            if (roll.IsEmpty)
            {
                ClearCache();
                return;
            }

            Vector2 canvasPoint = _editor.Canvas.Viewer.GetCanvasPoint(point.ToVector2());

            SpatialCell<IHitTestableVisual> cell = GetCell(roll, canvasPoint);
            if (cell is null)
            {
                ClearCache();
                return;
            }

            // Both calls overwrite their cache, so results always describe this point only.
            TestForPatterns(cell, canvasPoint);
            TestForControls(cell, canvasPoint);
        }
        private void TestForPatterns(SpatialCell<IHitTestableVisual> cell, Vector2 canvasPoint)
        {
            // HitTestPattern looks the visual up again through the editor's pattern map, so a
            // visual in the cell whose pattern is not in that map is dropped.
            _hitTestedPatterns = cell
                .OfType<TemplatePatternVisual>()
                .Where(p => p.IsHitTestable 
                            && HitTestPattern(canvasPoint, p.Pattern))
                .Select(p => p.Pattern)
                .ToList();
        }
        private void TestForControls(SpatialCell<IHitTestableVisual> cell, Vector2 canvasPoint)
        {
            // While control visuals are rebuilt, the control result is empty rather than read from
            // half-built visuals.
            if (_editor.IsRebuildingControlVisuals)
            {
                _hitTestedControls = null;
                return;
            }
            try
            {
                // This throws when the ControlVisualCollection object is disposed
                // or when it's being rebuilt; in either case, set and return null.
                _hitTestedControls = cell
                    .OfType<ControlVisual>()
                    .Where(v =>
                        {
                            // Bounds are grown by 5 on every side; a 10×10 control at (0,0)
                            // accepts points from (-5,-5) to (15,15). A hit still needs a geometry
                            // stroke hit or a point inside a bitmap; ellipse and rectangle
                            // elements are not tested here.
                            var bounds = new RectangleF(v.Bounds.X, v.Bounds.Y, v.Bounds.Width, v.Bounds.Height);
                            bounds.Inflate(ControlBoundsInflation, ControlBoundsInflation);
                            return v.IsHitTestable 
                                   && bounds.Contains(canvasPoint) 
                                   && v.RenderDescriptions.Any(r => 
                                       (r.Element is GeometryElement g && HitTestGeometry(canvasPoint, g, v.Editor.Canvas.Viewer.ScaleFactor)) 
                                       || (r.Element is BitmapElement b && b.Bounds.Contains(canvasPoint)));
                        })
                        .ToList();
            }
            catch
            {
                // Any exception during the query leaves the control result empty.
                _hitTestedControls = null;
            }
        }

        /// <summary>
        /// Returns null when there is no canvas or no cell at the point. When statistics exist,
        /// they get zeros and an empty name list for no cell. Otherwise they get the cell's size
        /// and count, plus pattern names followed by control names.
        /// </summary>
        private SpatialCell<IHitTestableVisual> GetCell(RectangularBounds bounds, Vector2 canvasPoint)
        {
            if (_editor.Canvas is null)
                return null;

            SpatialCell<IHitTestableVisual> cell = _editor.SpatialGrid.GetCell(canvasPoint.ToPoint2d());

            if (!(_editor.CanvasStatistics is null))
            {
                if (cell is null)
                {
                    _editor.CanvasStatistics.SpatialGridCellWidth = 0;
                    _editor.CanvasStatistics.SpatialGridCellHeight = 0;
                    _editor.CanvasStatistics.SpatialGridCellCount = 0;
                    _editor.CanvasStatistics.SpatialGridCellNames = new List<SpatialGridCellName>().AsReadOnly();
                }
                else
                {
                    _editor.CanvasStatistics.SpatialGridCellWidth = cell.Parent.CellWidth;
                    _editor.CanvasStatistics.SpatialGridCellHeight = cell.Parent.CellHeight;
                    _editor.CanvasStatistics.SpatialGridCellCount = cell.Count;
                    List<string> names = cell.OfType<TemplatePatternVisual>()
                                .Select(p => GetName(p.Pattern.Name))
                                .ToList();
                    // Control names carry a prefix, so GetName never replaces them with the
                    // empty-name label.
                    IEnumerable<string> ctrlNames = cell.OfType<ControlVisual>()
                                .Select(p => GetName($"[Control] {ControlVisualBuilder.GetControlLabel(_editor.Settings, p.Control)}"));
                    names.AddRange(ctrlNames);
                    _editor.CanvasStatistics.SpatialGridCellNames = names
                        .Select(s => new SpatialGridCellName(s))
                        .ToList()
                        .AsReadOnly();
                }
            }
            return cell;
        }

        /// <summary>
        /// Converts edge coordinates to origin and size; left 2 and right 7 give width 5.
        /// </summary>
        private static RectangleF ToRectangleF(SharpDX.Mathematics.Interop.RawRectangleF r)
        {
            return new RectangleF(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
        }
    }
}
