/*
 * Builds the draggable edit points for a Bézier group entity, along with the callbacks that move
 * them. Build walks the control points in index order: the start anchor, its handle, each interior
 * anchor with its two handles, the end handle and the end anchor. Each one is wrapped in a
 * GeometryPoint with three callbacks. A Translate method moves the marker and its linked handles
 * or display lines during a drag. A BuildFigure method returns a Direct2D preview geometry, and a
 * BuildEntity method returns a new entity with the edited geometry. For each point kind, the
 * figure and entity builders share one control-point computation, so the preview and the committed
 * result agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    public static class BezierGroupGeometryPointBuilder
    {
        /*
         * Translation method
         */
        #region TranslateStart
        private static void TranslateStart(GeometryPoint geometryPoint, Vector2 position)
        {
            // The marker is moved first. The delta below is then taken against the position the
            // point reports after this call.
            geometryPoint.SetPosition(position);

            var startHandleGeometryPoint = geometryPoint.GetRelatedGeometryPoint(BezierGroupGeometryPointProperty.StartHandle);
            var delta = position - geometryPoint.Position.ToVector2();

            // The start handle follows the anchor by the same delta, and its display line is
            // shifted by the same translation. This keeps the handle attached to the start point
            // while dragging.
            startHandleGeometryPoint.SetPositionWithDelta(delta);
            startHandleGeometryPoint.DisplayLineRenderDescription.ElementAs<GeometryElement>(g =>
            {
                // ReSharper disable once PossibleInvalidOperationException
                g.SetTransform(Matrix3x2.Translation(delta));
            });
        }
        #endregion
        /*
         * BuildFigure method
         */
        #region BuildFigureWithStart
        private static List<Point2d> GetPointsWithTranslation(BezierGroupEntity entity, BezierGroupGeometryPointProperty property, Point2d point)
        {
            // ToList gives a fresh list, so each call edits a copy and never changes the entity's
            // own control points. Anchors sit at indices divisible by three, and index 3 is the
            // anchor that ends the first segment.
            var controlPoints = entity.ControlPoints.ToList();

            switch (property)
            {
                case BezierGroupGeometryPointProperty.Start:
                {
                    // Start anchor point may not lie closer than one pixel to the second control point on screen (= 0,0195 m in original scale). Otherwise the
                    // curve will fail to render at some zoom levels because the length of the first segment will be close to zero.
                    // Try instead to maintain the same direction as before.
                    var dir = point - controlPoints[3];
                    // Example: with controlPoints[3] at (1,0) and the start dragged to (1.01,0),
                    // the length is 0.01, which is below 0.0195. The start is therefore placed at
                    // (1,0) + (1,0)*0.0195 = (1.0195,0), keeping the direction of the drag.
                    if (dir.Abs() < 0.0195)
                    {
                        controlPoints[0] = controlPoints[3] + dir.Unit() * 0.0195;
                        // The start handle is shifted by the same offset the anchor moved. The old
                        // start is read from entity.Geometry because controlPoints[0] has just
                        // been overwritten.
                        controlPoints[1] += controlPoints[0] - entity.Geometry.Start;
                    }
                    else
                    {
                        controlPoints[0] = point;
                        // Shifting the handle by the anchor's offset keeps the handle's position
                        // relative to the start unchanged.
                        controlPoints[1] += point - entity.Geometry.Start;
                    }

                    break;
                }

                case BezierGroupGeometryPointProperty.StartHandle:
                    // A handle move only replaces that handle; no anchor or other handle is
                    // touched.
                    controlPoints[1] = point;
                    break;

                case BezierGroupGeometryPointProperty.EndHandle:
                    // Count-2 is the handle attached to the end anchor at Count-1.
                    controlPoints[controlPoints.Count - 2] = point;
                    break;

                case BezierGroupGeometryPointProperty.End:
                {
                    // End anchor point may not lie closer than one pixel to ... (as above).
                    // Try instead to maintain the same direction as before.
                    var dir = point - controlPoints[controlPoints.Count - 4];
                    // Count-4 is the anchor before the end, so the end is kept at least 0.0195
                    // away from it, in the same way the start case works.
                    if (dir.Abs() < 0.0195)
                    {
                        var newPoint = controlPoints[controlPoints.Count - 4] + dir.Unit() * 0.0195;
                        // The handle is shifted before the end point is overwritten, because the
                        // offset is measured from the old end at Count-1.
                        controlPoints[controlPoints.Count - 2] += newPoint - controlPoints[controlPoints.Count - 1];
                        controlPoints[controlPoints.Count - 1] = newPoint;
                    }
                    else
                    {
                        // Same order as above: the handle moves by the end's offset, and only then
                        // is the end replaced.
                        controlPoints[controlPoints.Count - 2] += point - controlPoints[controlPoints.Count - 1];
                        controlPoints[controlPoints.Count - 1] = point;
                    }
                    break;
                }

                default:
                    // CurveHandle and CurvePoint are not handled here. Their edits go through
                    // GetCurveHandleMutationCoreGeometry and GetCurvePointMutationCoreGeometry.
                    throw new ArgumentOutOfRangeException(nameof(property), property, null);
            }

            return controlPoints;
        }
        private static Geometry BuildFigureWithStart(GeometryPointMutationSource source, Point2d point)
        {
            // The cast requires every source handed to these callbacks to be a
            // BezierGroupGeometryPointMutationSource, as Build supplies.
            var s = (BezierGroupGeometryPointMutationSource)source;
            var controlPoints = GetPointsWithTranslation(s.Entity, BezierGroupGeometryPointProperty.Start, point);
            // Produces only a preview figure. BuildEntityWithStart runs the same computation to
            // produce the edited entity.
            return BezierGroupBuilder.Make(new BezierGroup2d(controlPoints));
        } 
        #endregion
        /*
         * BuildEntity method
         */
        #region BuildEntityWithStart
        private static Entity BuildEntityWithStart(GeometryPointMutationSource source, Point2d point)
        {
            var s = (BezierGroupGeometryPointMutationSource)source;
            var controlPoints = GetPointsWithTranslation(s.Entity, BezierGroupGeometryPointProperty.Start, point);
            // Returns a new entity from WithGeometry rather than changing the source entity.
            return s.Entity.WithGeometry(new BezierGroup2d(controlPoints));
        }
        #endregion 
        /*
             * Build geometry point method
             */
        #region BuildGeometryPoint
        private static GeometryPoint BuildStart(GeometryPointBuildProperties properties,
            BezierGroupGeometryPointMutationSource source)
        {
            var renderDescription = GeometryPointBuilder.BuildStartGeometryPoint(
                properties.VisualBuilder.Editor, source.Entity.Start,
                properties.GeometryPointBrush, properties.IsVisible);

            // The start anchor has no display line, so null is passed. The trailing 0 is its
            // control-point index, matching the indices passed for the other points.
            return new GeometryPoint(properties.VisualBuilder, BezierGroupGeometryPointProperty.Start, GeometryPointType.Start,
                source.Entity.Start, Cursors.Cross, renderDescription, null, TranslateStart, BuildFigureWithStart,
                BuildEntityWithStart, null, source, BezierGroupGeometryPointPriority.Start, 0);
        } 
        #endregion
        #region TranslateStartHandle
        /// <summary>
        /// While dragging, the handle's display line is redrawn from the start anchor to the new
        /// handle position.
        /// </summary>
        private static void TranslateStartHandle(GeometryPoint geometryPoint, Vector2 position)
        {
            geometryPoint.SetPosition(position);

            var startGeometryPoint = geometryPoint.GetRelatedGeometryPoint(BezierGroupGeometryPointProperty.Start);

            geometryPoint.DisplayLineRenderDescription.ElementAs<GeometryElement>(e =>
            {
                // The lambda reads the start point's Position each time it runs, so the line
                // follows the start anchor even if it moves later.
                e.MutateGeometryFunction = () => LineBuilder.Make(startGeometryPoint.Position.ToVector2(), position);
            });
        }
        #endregion
        /*
         * BuildFigure method
         */
        #region BuildFigureWithStartHandle
        private static Geometry BuildFigureWithStartHandle(GeometryPointMutationSource source, Point2d point)
        {
            var s = (BezierGroupGeometryPointMutationSource)source;
            var controlPoints = GetPointsWithTranslation(s.Entity, BezierGroupGeometryPointProperty.StartHandle, point);
            return BezierGroupBuilder.Make(new BezierGroup2d(controlPoints));
        }

        #endregion
        /*
         * BuildEntity method
         */
        #region BuildEntityWithStartHandle
        private static Entity BuildEntityWithStartHandle(GeometryPointMutationSource source, Point2d point)
        {
            var s = (BezierGroupGeometryPointMutationSource)source;
            var controlPoints = GetPointsWithTranslation(s.Entity, BezierGroupGeometryPointProperty.StartHandle, point);
            return s.Entity.WithGeometry(new BezierGroup2d(controlPoints));
        }
        #endregion
        /*
             * Build geometry point method
             */
        #region BuildStartHandle
        private static GeometryPoint BuildStartHandle(GeometryPointBuildProperties properties,
            BezierGroupGeometryPointMutationSource source)
        {
            // Index 0 is the start anchor and index 1 its handle. The display line below joins
            // them.
            var point = source.Entity.Geometry.GetControlPoint(0);
            var handlePoint = source.Entity.Geometry.GetControlPoint(1);

            var geometryPointRenderDescription = GeometryPointBuilder.BuildHandleGeometryPoint(properties.VisualBuilder.Editor,
                handlePoint, properties.GeometryPointBrush, properties.IsVisible);

            var displayLineRenderDescription = GeometryPointBuilder.BuildDisplayLine(properties.VisualBuilder.Editor,
                point, handlePoint, properties.DisplayLineBrush, properties.IsVisible);

            // The trailing 1 is the handle's control-point index.
            return new GeometryPoint(properties.VisualBuilder, BezierGroupGeometryPointProperty.StartHandle, GeometryPointType.Handle,
                handlePoint, Cursors.Cross, geometryPointRenderDescription, displayLineRenderDescription, TranslateStartHandle,
                BuildFigureWithStartHandle, BuildEntityWithStartHandle, null, source,
                BezierGroupGeometryPointPriority.StartHandle, 1);
        }
        #endregion 
        #region TranslateEndHandle
        /// <summary>
        /// Mirrors TranslateStartHandle: the line runs from the end anchor to the dragged handle.
        /// </summary>
        private static void TranslateEndHandle(GeometryPoint geometryPoint, Vector2 position)
        {
            geometryPoint.SetPosition(position);

            var endGeometryPoint = geometryPoint.GetRelatedGeometryPoint(BezierGroupGeometryPointProperty.End);

            geometryPoint.DisplayLineRenderDescription.ElementAs<GeometryElement>(e =>
            {
                e.MutateGeometryFunction = () => LineBuilder.Make(endGeometryPoint.Position.ToVector2(), position);
            });
        }
        #endregion
        /*
         * BuildFigure method
         */
        #region BuildFigureWithEndHandle
        private static Geometry BuildFigureWithEndHandle(GeometryPointMutationSource source, Point2d point)
        {
            var s = (BezierGroupGeometryPointMutationSource)source;
            var controlPoints = GetPointsWithTranslation(s.Entity, BezierGroupGeometryPointProperty.EndHandle, point);
            return BezierGroupBuilder.Make(new BezierGroup2d(controlPoints));
        }
        #endregion
        /*
         * BuildEntity method
         */
        #region BuildEntityWithEndHandle
        private static Entity BuildEntityWithEndHandle(GeometryPointMutationSource source, Point2d point)
        {
            var s = (BezierGroupGeometryPointMutationSource)source;
            var controlPoints = GetPointsWithTranslation(s.Entity, BezierGroupGeometryPointProperty.EndHandle, point);
            return s.Entity.WithGeometry(new BezierGroup2d(controlPoints));
        }
        #endregion
        /*
             * Build geometry point method
             */
        #region BuildEndHandle
        private static GeometryPoint BuildEndHandle(GeometryPointBuildProperties properties,
            BezierGroupGeometryPointMutationSource source)
        {
            // For a group of 7 control points, the end is index 6 and its handle index 5.
            var endPoint = source.Entity.Geometry.GetControlPoint(source.Entity.Geometry.GetControlPointCount() - 1);
            var handlePoint = source.Entity.Geometry.GetControlPoint(source.Entity.Geometry.GetControlPointCount() - 2);

            var geometryPointRenderDescription = GeometryPointBuilder.BuildHandleGeometryPoint(properties.VisualBuilder.Editor,
                handlePoint, properties.GeometryPointBrush, properties.IsVisible);

            var displayLineRenderDescription = GeometryPointBuilder.BuildDisplayLine(properties.VisualBuilder.Editor,
                endPoint, handlePoint, properties.DisplayLineBrush, properties.IsVisible);

            return new GeometryPoint(properties.VisualBuilder, BezierGroupGeometryPointProperty.EndHandle, GeometryPointType.Handle,
                handlePoint, Cursors.Cross, geometryPointRenderDescription, displayLineRenderDescription, TranslateEndHandle,
                BuildFigureWithEndHandle, BuildEntityWithEndHandle, null, source,
                BezierGroupGeometryPointPriority.EndHandle, source.Entity.Geometry.GetControlPointCount() - 2);
        }
        #endregion 
        /*
         * Translation method
         */
        #region TranslateEnd
        private static void TranslateEnd(GeometryPoint geometryPoint, Vector2 position)
        {
            // Mirrors TranslateStart: the end handle and its display line are moved by the same
            // delta as the end anchor.
            geometryPoint.SetPosition(position);

            var endHandleGeometryPoint = geometryPoint.GetRelatedGeometryPoint(BezierGroupGeometryPointProperty.EndHandle);
            var delta = position - geometryPoint.Position.ToVector2();

            endHandleGeometryPoint.SetPositionWithDelta(delta);
            endHandleGeometryPoint.DisplayLineRenderDescription.ElementAs<GeometryElement>(g =>
            {
                // ReSharper disable once PossibleInvalidOperationException
                g.SetTransform(Matrix3x2.Translation(delta));
            });
        }
        #endregion
        /*
         * BuildFigure method
         */
        #region BuildFigureWithEnd
        private static Geometry BuildFigureWithEnd(GeometryPointMutationSource source, Point2d point)
        {
            var s = (BezierGroupGeometryPointMutationSource)source;
            var controlPoints = GetPointsWithTranslation(s.Entity, BezierGroupGeometryPointProperty.End, point);
            return BezierGroupBuilder.Make(new BezierGroup2d(controlPoints));
        }
        #endregion
        /*
         * BuildEntity method
         */
        #region BuildEntityWithEnd
        private static Entity BuildEntityWithEnd(GeometryPointMutationSource source, Point2d point)
        {
            var s = (BezierGroupGeometryPointMutationSource)source;
            var controlPoints = GetPointsWithTranslation(s.Entity, BezierGroupGeometryPointProperty.End, point);
            return s.Entity.WithGeometry(new BezierGroup2d(controlPoints));
        }
        #endregion 
        /*
         * Build geometry point method
         */
        #region BuildGeometryPoint
        private static GeometryPoint BuildEnd(GeometryPointBuildProperties properties,
            BezierGroupGeometryPointMutationSource source)
        {
            // The end anchor's index is the last control-point index.
            var index = source.Entity.Geometry.GetControlPointCount() - 1;
            var renderDescription = GeometryPointBuilder.BuildEndGeometryPoint(properties.VisualBuilder.Editor,
                source.Entity.End, properties.GeometryPointBrush, properties.BackgroundBrush, properties.IsVisible);

            return new GeometryPoint(properties.VisualBuilder, BezierGroupGeometryPointProperty.End, GeometryPointType.End,
                source.Entity.End, Cursors.Cross, renderDescription, null, TranslateEnd, BuildFigureWithEnd, BuildEntityWithEnd, null,
                source, BezierGroupGeometryPointPriority.End, index, (index / 3 + 1).ToString());
        }
        #endregion 
        /*
         * Translation method
         */
        #region TranslateCurveHandle
        private static Point2d CalculateOtherCurveHandlePosition(BezierGroupEntity entity,
            Point2d point, int curvePointIndex, int curveHandleIndex)
        {
            // Places the handle opposite the dragged one so the curve stays smooth through the
            // anchor. The direction from the anchor to the dragged handle is turned by half a
            // turn, and the length of the other handle is kept.
            var curveGeometryPointPosition = entity.Geometry.GetControlPoint(curvePointIndex);
            var direction = point - curveGeometryPointPosition;
            // A rotation by π reverses the vector, so the result points away from the dragged
            // handle.
            direction = direction.Rotate(Math.PI);
            var unitDirection = direction.Unit();
            var otherCurveHandleVector = entity.Geometry.GetControlPoint(curveHandleIndex) - curveGeometryPointPosition;
            // The length comes from the entity's original geometry, not from the drag state.
            // Example: anchor (0,0), handle dragged to (1,1), other handle at (-2,0) of length 2.
            // The result is (-1.414,-1.414).
            var newOtherCurveHandleVector = unitDirection * otherCurveHandleVector.Abs();

            return curveGeometryPointPosition + newOtherCurveHandleVector;
        }

        private static void TranslateCurveHandle(GeometryPoint geometryPoint, Vector2 position)
        {
            // The source carries the anchor index and this handle's own index first. Build and
            // BuildCurvePoints yield points in control-point order, and the parent's
            // GeometryPoints list is indexed here by those same control-point indices.
            var source = (BezierGroupGeometryPointMutationSource)geometryPoint.MutationSource;
            var visual = geometryPoint.ParentVisual;
            var curveGeometryPoint = visual.GeometryPoints[source.PointIndex];

            geometryPoint.SetPosition(position);
            // This handle's display line is redrawn from the anchor to the new handle position.
            geometryPoint.DisplayLineRenderDescription.ElementAs<GeometryElement>(e =>
            {
                e.MutateGeometryFunction = () => LineBuilder.Make(curveGeometryPoint.Position.ToVector2(), position);
            });

            // Picks the other handle of this anchor. If the point at HandleIndex1 is this one, the
            // sibling is at HandleIndex2; otherwise it is at HandleIndex1.
            var sibling = ObjectExtensions.References(visual.GeometryPoints[source.HandleIndex1], geometryPoint)
                ? visual.GeometryPoints[source.HandleIndex2]
                : visual.GeometryPoints[source.HandleIndex1];

            // HandleIndex2 is used because each handle's source lists its own index first, so
            // HandleIndex2 names the sibling.
            var newSiblingHandlePosition = CalculateOtherCurveHandlePosition(source.Entity, position.ToPoint2d(), source.PointIndex, source.HandleIndex2);
            sibling.SetPosition(newSiblingHandlePosition.ToVector2());
            sibling.DisplayLineRenderDescription.ElementAs<GeometryElement>(e =>
            {
                // The sibling's line is drawn to the mirrored position, which keeps both handle
                // lines collinear through the anchor while dragging.
                e.MutateGeometryFunction = () => LineBuilder.Make(curveGeometryPoint.Position.ToVector2(), newSiblingHandlePosition.ToVector2());
            });
        }

        #endregion
        /*
         * BuildFigure method
         */
        #region BuildFigureWithCurveHandle
        private static BezierGroup2d GetCurveHandleMutationCoreGeometry(BezierGroupGeometryPointMutationSource source, Point2d point)
        {
            var controlPoints = source.Entity.ControlPoints.ToList();
            // HandleIndex1 is the dragged handle. The same method therefore serves both handles of
            // an anchor, because their sources swap the two indices.
            controlPoints[source.HandleIndex1] = point;
            var localPoint = point;
            localPoint = CalculateOtherCurveHandlePosition(source.Entity, localPoint, source.PointIndex, source.HandleIndex2);
            // The opposite handle is mirrored with the same rule as during the drag, so the
            // preview, the committed entity and the on-screen handles agree.
            controlPoints[source.HandleIndex2] = localPoint;

            return new BezierGroup2d(controlPoints);
        }

        private static Geometry BuildFigureWithCurveHandle(GeometryPointMutationSource source, Point2d point)
        {
            var s = (BezierGroupGeometryPointMutationSource)source;
            // The preview is built from the same geometry the entity builder uses.
            return BezierGroupBuilder.Make(GetCurveHandleMutationCoreGeometry(s, point));
        }
        #endregion
        /*
         * BuildEntity method
         */
        #region BuildEntityWithCurveHandle
        private static Entity BuildEntityWithCurveHandle(GeometryPointMutationSource source, Point2d point)
        {
            var s = (BezierGroupGeometryPointMutationSource)source;
            // Returns a copy of the entity with only the geometry replaced.
            return s.Entity.With(geometry: GetCurveHandleMutationCoreGeometry(s, point));
        }
        #endregion
        /*
         * Translation method
         */
        #region BuildCurvePoints
        private static void TranslateCurvePoint(GeometryPoint geometryPoint, Vector2 position)
        {
            // Works like TranslateStart, but both neighbouring handles follow the anchor by the
            // delta.
            geometryPoint.SetPosition(position);

            var source = (BezierGroupGeometryPointMutationSource)geometryPoint.MutationSource;
            var delta = position - geometryPoint.Position.ToVector2();
            // Handles are found by control-point index in the parent's GeometryPoints, in the
            // order Build yields them.
            var handleGeometryPoint1 = geometryPoint.ParentVisual.GeometryPoints[source.HandleIndex1];
            var handleGeometryPoint2 = geometryPoint.ParentVisual.GeometryPoints[source.HandleIndex2];

            handleGeometryPoint1.SetPositionWithDelta(delta);
            handleGeometryPoint1.DisplayLineRenderDescription.ElementAs<GeometryElement>(g =>
            {
                // ReSharper disable once PossibleInvalidOperationException
                g.SetTransform(Matrix3x2.Translation(delta));
            });

            // The second handle gets the same delta and line translation, so both handles keep
            // their offsets from the anchor.
            handleGeometryPoint2.SetPositionWithDelta(delta);
            handleGeometryPoint2.DisplayLineRenderDescription.ElementAs<GeometryElement>(g =>
            {
                // ReSharper disable once PossibleInvalidOperationException
                g.SetTransform(Matrix3x2.Translation(delta));
            });
        }

        private static BezierGroup2d GetCurvePointMutationCoreGeometry(BezierGroupGeometryPointMutationSource source,
            Point2d point)
        {
            // points of the group path
            var groupPoints = source.Entity.ControlPoints.ToList();

            // only anchor points of the path  (each index divisible by 3)
            var anchorPoints = groupPoints.Where((_, i) => i % 3 == 0).ToList();

            // the position of that point in the list of anchor points
            var anchorPosition = source.PointIndex / 3;

            // anchor point may not lie closer than one pixel to the neighboring anchor points on screen.
            // Otherwise the curve will fail to render at some zoom levels because the length of a segment will be close to zero. 
            var constrainedAnchorPoint = MultiPointUtilities.GetPointConstrainedToMinimumLength(anchorPoints, anchorPosition, point);
            
            // nothing happend (too close?)
            if (!constrainedAnchorPoint.HasValue)
            {
                // If no constrained point is returned, the drag has no effect and the unchanged
                // geometry is returned.
                return source.Entity.Geometry;
            }

            // calculate the translation to link the handles to the anchor
            // points if the anchor has been moved
            var otherHandlesTranslation =  constrainedAnchorPoint.Value - groupPoints[source.PointIndex];
            
            // Only interior anchors carry this callback, so PointIndex-1 and PointIndex+1 are
            // always valid handle indices. Both handles move by the anchor's offset and keep their
            // shape relative to it; for example, PointIndex 6 is anchor 2 with handles 5 and 7.
            groupPoints[source.PointIndex - 1] += otherHandlesTranslation;
            groupPoints[source.PointIndex] = constrainedAnchorPoint.Value;
            groupPoints[source.PointIndex + 1] += otherHandlesTranslation;

            return new BezierGroup2d(groupPoints);
        } 
        #endregion
        /*
         * BuildFigure method
         */
        #region BuildFigureWithCurvePoint
        private static Geometry BuildFigureWithCurvePoint(GeometryPointMutationSource source, Point2d point)
        {
            var s = (BezierGroupGeometryPointMutationSource)source;
            // The preview and BuildEntityWithCurvePoint share GetCurvePointMutationCoreGeometry,
            // so both see the same constrained anchor.
            return BezierGroupBuilder.Make(GetCurvePointMutationCoreGeometry(s, point));
        }
        #endregion
        /*
         * BuildEntity method
         */
        #region BuildEntityWithCurvePoint
        private static Entity BuildEntityWithCurvePoint(GeometryPointMutationSource source, Point2d point)
        {
            var s = (BezierGroupGeometryPointMutationSource)source;
            // Returns a copy of the entity with the edited geometry.
            return s.Entity.With(geometry: GetCurvePointMutationCoreGeometry(s, point));
        }
        #endregion
        /*
             * Build geometry point method
             */
        #region BuildCurvePoints
        private static IEnumerable<GeometryPoint> BuildCurvePoints(GeometryPointBuildProperties properties,
            BezierGroupEntity entity, int index)
        {
            // An interior anchor at index i has handles at i-1 and i+1, inside the segments on
            // either side of it.
            var controlIndex1 = index - 1;
            var controlIndex2 = index + 1;

            var controlPoint1 = entity.Geometry.GetControlPoint(controlIndex1);
            var point = entity.Geometry.GetControlPoint(index);
            var controlPoint2 = entity.Geometry.GetControlPoint(controlIndex2);

            var handleGeometryPoint1 = GeometryPointBuilder.BuildHandleGeometryPoint(properties.VisualBuilder.Editor,
                controlPoint1, properties.GeometryPointBrush, properties.IsVisible);

            var geometryPoint = GeometryPointBuilder.BuildMidGeometryPoint(properties.VisualBuilder.Editor, point,
                properties.GeometryPointBrush, properties.BackgroundBrush, properties.IsVisible);

            var handleGeometryPoint2 = GeometryPointBuilder.BuildHandleGeometryPoint(properties.VisualBuilder.Editor,
                controlPoint2, properties.GeometryPointBrush, properties.IsVisible);

            var displayLineGeometryPoint1 = GeometryPointBuilder.BuildDisplayLine(properties.VisualBuilder.Editor,
                point, controlPoint1, properties.DisplayLineBrush, properties.IsVisible);

            var displayLineGeometryPoint2 = GeometryPointBuilder.BuildDisplayLine(properties.VisualBuilder.Editor,
                point, controlPoint2, properties.DisplayLineBrush, properties.IsVisible);

            // First handle: its source lists controlIndex1 first, so a drag of this handle mirrors
            // controlIndex2.
            yield return new GeometryPoint(properties.VisualBuilder, BezierGroupGeometryPointProperty.CurveHandle,
                GeometryPointType.Handle, controlPoint1, Cursors.Cross, handleGeometryPoint1,
                displayLineGeometryPoint1, TranslateCurveHandle, BuildFigureWithCurveHandle, BuildEntityWithCurveHandle,
                null, new BezierGroupGeometryPointMutationSource(entity, index, controlIndex1, controlIndex2),
                BezierGroupGeometryPointPriority.CurveHandle, controlIndex1);

            // The anchor gets a one-based label such as "2" for index 3, plus a function that
            // computes the tangent angle from an entity at this index.
            yield return new GeometryPoint(properties.VisualBuilder, BezierGroupGeometryPointProperty.CurvePoint,
                GeometryPointType.Point, point, Cursors.Cross, geometryPoint, null, TranslateCurvePoint,
                BuildFigureWithCurvePoint, BuildEntityWithCurvePoint, null, new BezierGroupGeometryPointMutationSource(
                    entity, index, controlIndex1, controlIndex2),
                BezierGroupGeometryPointPriority.CurvePoint, index, (index / 3 + 1).ToString(), e => EntityHelpers.GetTangentAngle(e, index));

            // Second handle: its source swaps the indices so its own index controlIndex2 comes
            // first and controlIndex1 is mirrored.
            yield return new GeometryPoint(properties.VisualBuilder,

                BezierGroupGeometryPointProperty.CurveHandle, GeometryPointType.Handle, controlPoint2, Cursors.Cross, handleGeometryPoint2,
                displayLineGeometryPoint2, TranslateCurveHandle, BuildFigureWithCurveHandle, BuildEntityWithCurveHandle,
                null, new BezierGroupGeometryPointMutationSource(entity, index, controlIndex2, controlIndex1),
                BezierGroupGeometryPointPriority.CurveHandle, controlIndex2);
        }
        #endregion
        public static IEnumerable<GeometryPoint> Build(GeometryPointBuildProperties properties, BezierGroupEntity entity)
        {
            var controlPointCount = entity.Geometry.GetControlPointCount();
            if ((controlPointCount - 4) / 3 < 0)
            {
                yield break;
            }

            // The start, end and their handles share one source with -1 indices. Their callbacks
            // use only the entity and fixed control-point positions, never these indices.
            var source = new BezierGroupGeometryPointMutationSource(entity, -1, -1, -1);
            yield return BuildStart(properties, source);
            yield return BuildStartHandle(properties, source);

            // Visits each interior anchor. For 7 control points, only i = 3 runs, since 6 is not
            // below 5. For 4 control points, the loop does not run and only the start, end and
            // their handles are yielded.
            for (var i = 3; i < controlPointCount - 2; i += 3)
            {
                foreach (var point in BuildCurvePoints(properties, entity, i))
                {
                    yield return point;
                }
            }

            // The end handle and end anchor come last, so the yielded sequence ends at
            // control-point indices Count-2 and Count-1.
            yield return BuildEndHandle(properties, source);
            yield return BuildEnd(properties, source);
        }
    }
}
