/*
 * Draws markers at the two loose ends of an open pattern perimeter and swaps their dashed outline
 * for an undashed one while the snap target sits on either end. Rebuild clears old markers, then
 * places one at the break start and one at the break end, each a pair of render descriptions
 * attached both to the matching geometry point and to the canvas. The marker dictionary is the
 * shared record that clearing, duplicate checks and stroke changes work from, and a flag reset by
 * the editor's ChangesCompleted event remembers whether dashes are currently dropped.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

using SharpDX;
using SharpDX.Direct2D1;

using Layer = Quaneren.Core.Layer;
using Point = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Presentation.Pattern.Visuals
{
    public class BrokenPerimeterVisual : InterfaceWrapper
    {
        #region Fields & Properties

        /// <summary>
        /// True while the markers' dashes are removed; it keeps ChangeStyleOnClosedPerimeter from
        /// recreating stroke styles on every call.
        /// </summary>
        private bool                                                    _hasStrokeStyleChanged;
        /// <summary>
        /// Each marked geometry point maps to the two render descriptions drawn for it; the keys
        /// also stop one point being marked twice.
        /// </summary>
        private readonly Dictionary<GeometryPoint, List<RenderDescription>>   _geometryPointMarkers = new Dictionary<GeometryPoint, List<RenderDescription>>();

        #endregion

        #region Construction, Finalization &
        #region Protected Methods

        /// <summary>
        /// Cleanup must run to unsubscribe, or the editor's event keeps this instance reachable and
        /// keeps calling its handler.
        /// </summary>
        public BrokenPerimeterVisual(IEditor editor) : base(editor)
        {
            ((IPatternEditor) Editor).ChangesCompleted += Editor_ChangesCompleted;
        }

        /// <summary>
        /// Clears any resources this instance has hold.
        /// </summary>
        public override void Cleanup()
        {
            ((IPatternEditor) Editor).ChangesCompleted -= Editor_ChangesCompleted;

            base.Cleanup();
        }

        private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            _hasStrokeStyleChanged = false;
        }

        #endregion
        #endregion

        #region Public Methods

        /// <summary>
        /// Removes the markers from the canvas (disposing them), detaches them from their geometry
        /// points, then empties the dictionary; the canvas call is skipped when there are no
        /// markers.
        /// </summary>
        public void ClearRenderDescriptions()
        {
            if (_geometryPointMarkers.Values.Any())
            {
                Canvas.RemoveRenderDescriptions(_geometryPointMarkers.Values.SelectMany(p => p), isDisposing: true);
            }

            _geometryPointMarkers.ForEach(p => p.Key.RemoveAdditionalRenderDescriptions(p.Value.ToArray()));
            _geometryPointMarkers.Clear();
        }

        private static GeometryPoint GetGeometryPointAt(EntityVisualDictionary entityVisuals, Entity entity, Point point)
        {
            EntityVisual visual;

            if (!entityVisuals.TryGetValue(entity, out visual))
            {
                return null;
            }

            // Uses the same 0.011 tolerance as the snap check in ChangeStyleOnClosedPerimeter;
            // null when the entity has no visual or none of its points lies that close.
            return visual.GeometryPoints.FirstOrDefault(p => p.Position.IsWithinCircle(point, 0.011));
        }

        private static GeometryPoint GetGeometryPointAt(EntityVisualDictionary entityVisuals, ReadOnlyCollection<ContinuousEntity> perimeter, Point point)
        {
            // Only the first and last perimeter entities are searched, first before last; the
            // perimeter must not be empty, which Rebuild checks before calling.
            if (perimeter.Count == 1)
            {
                return GetGeometryPointAt(entityVisuals, perimeter[0], point);
            }

            return GetGeometryPointAt(entityVisuals, perimeter.First(), point) ??
                    GetGeometryPointAt(entityVisuals, perimeter.Last(), point);
        }

        private void BuildMarker(EntityVisualDataSource dataSource, EntityVisualDictionary entityVisuals, Point point)
        {
            var perimeter = dataSource.EntityGroupResult.Perimeter;
            var perimeterPoint = GetGeometryPointAt(entityVisuals, perimeter, point);

            // Skipped when no geometry point matches, or when that point already has a marker, as
            // happens when both break ends resolve to the same point.
            if ((perimeterPoint == null) || _geometryPointMarkers.ContainsKey(perimeterPoint))
            {
                return;
            }
            var perimeterEntity = (ContinuousEntity)perimeterPoint.ParentVisual.Entity;

            // With a marker size of 10 the filled disc has radius 5 and the dashed outline radius
            // 6.
            float radius = BrokenPerimeterMarkerSize / 2f;
            var position = perimeterPoint.Position.ToVector2();

            // The brush follows the tool mapped to the seam's layer when the entity has a seam,
            // else to its own layer; without a mapped tool or tool brush it falls back to the
            // common geometry-point brush.
            Layer layer = perimeterEntity.HasSeam ? perimeterEntity.Seam.Layer : perimeterEntity.Layer;
            Tool tool = dataSource.ToolMap.TryGetValue(layer, out Tool t) ? t : null;
            int colour = (tool != null) && Brushes.Tools.TryGetValue(tool, out int c) ? c : Brushes.Common[PatternBrush.GeometryPoint];

            var properties = new StrokeStyleProperties
            {
                DashStyle = DashStyle.Custom,
                DashCap = CapStyle.Flat
            };

            var outerCircle = new EllipseElement(new Ellipse(position, radius, radius), Matrix3x2.Identity, brush: colour, drawMethod: GeometryDrawMethod.Filled)
            {
                Opacity = 0.5f
            };
            var outerCircleDescription = new RenderDescription(outerCircle)
            {
                IsVisibleAlways = true,
                ZOrder = PatternRenderingZOrders.BrokenPerimeter
            };

            var innerCircle = new EllipseElement(new Ellipse(position, radius + 1, radius + 1), Matrix3x2.Identity, brush: colour)
            {
                Opacity = 0.5f,
                StrokeStyle = new StrokeStyle(ResourceManager.Direct2DFactory, properties, new[] { 1f, 1f })
            };
            var innerCircleDescription = new RenderDescription(innerCircle)
            {
                IsVisibleAlways = true,
                ZOrder = PatternRenderingZOrders.BrokenPerimeter
            };

            perimeterPoint.AddAdditionalRenderDescriptions(outerCircleDescription, innerCircleDescription);
            Canvas.AddRenderDescriptions(new[] { outerCircleDescription, innerCircleDescription });

            _geometryPointMarkers.Add(perimeterPoint, new List<RenderDescription>
            {
                outerCircleDescription,
                innerCircleDescription
            });
        }

        /// <summary>
        /// Markers are built only for an open, non-box perimeter with at least one entity;
        /// otherwise the visual is left empty.
        /// </summary>
        public void Rebuild(EntityVisualDataSource dataSource, EntityVisualDictionary entityVisuals)
        {
            ClearRenderDescriptions();

            if (dataSource.Pattern == null ||
                dataSource.Pattern.PerimeterType == PerimeterType.Box ||
                dataSource.EntityGroupResult.PerimeterIsClosed ||
                !dataSource.EntityGroupResult.Perimeter.Any())
            {
                return;
            }

            BuildMarker(dataSource, entityVisuals, dataSource.EntityGroupResult.PerimeterBreakStart);
            BuildMarker(dataSource, entityVisuals, dataSource.EntityGroupResult.PerimeterBreakEnd);
        }

        /// <summary>
        /// Each old stroke style is disposed before replacement; null removes the custom stroke,
        /// otherwise a new one-on, one-off dash style is built from the given properties.
        /// </summary>
        private void ChangeStrokeStyle(StrokeStyleProperties? properties)
        {
            foreach (var shapeElement in _geometryPointMarkers.SelectMany(m => m.Value).Select(d => d.Element).OfType<ShapeElement>())
            {
                shapeElement.StrokeStyle?.Dispose();
                shapeElement.StrokeStyle = properties != null ? new StrokeStyle(ResourceManager.Direct2DFactory, properties.Value, new[] { 1f, 1f }) : null;
            }
        }

        public void ChangeStyleOnClosedPerimeter()
        {
            if ((EditingSource.EditablePattern.PerimeterType == PerimeterType.Box) ||
                EntityGroupResult == null ||
                EntityGroupResult.PerimeterIsClosed)
            {
                return;
            }

            // Within 0.011 of either break end the dashes are dropped once; moving away restores
            // them once, the flag skipping repeat calls in between.
            if (SnapController.TargetCanvasPosition.IsWithinCircle(EntityGroupResult.PerimeterBreakStart, 0.011) ||
                SnapController.TargetCanvasPosition.IsWithinCircle(EntityGroupResult.PerimeterBreakEnd, 0.011))
            {
                if (_hasStrokeStyleChanged)
                {
                    return;
                }
                _hasStrokeStyleChanged = true;
                ChangeStrokeStyle(null);
            }
            else
            {
                if (!_hasStrokeStyleChanged)
                {
                    return;
                }
                _hasStrokeStyleChanged = false;

                var properties = new StrokeStyleProperties
                {
                    DashStyle = DashStyle.Custom,
                    DashCap = CapStyle.Flat
                };
                ChangeStrokeStyle(properties);
            }
        }
        #endregion
    }
}
