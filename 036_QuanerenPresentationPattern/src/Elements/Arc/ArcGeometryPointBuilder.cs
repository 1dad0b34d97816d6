using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using D2D = SharpDX.Direct2D1;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
	using Point = Quaneren.Core.Geometry.Point2d;
	/// <summary>
	/// Provides methods for building the geometry points associated with an arc.
	/// </summary>
	public static class ArcGeometryPointBuilder
	{
		//==========================================================================================
		// Center
		//==========================================================================================

		/// <summary>
		/// Translates the center of the arc by the specified <b>position</b> offset vector.
		/// </summary>
		/// <param name="geometryPoint">The center geometry point to be translated.</param>
		/// <param name="position">The translation offset vector.</param>
		private static void TranslateCenter(GeometryPoint geometryPoint, Vector2 position)
		{
			// SetPosition moves only the drawn handle; Position keeps the point the handle was
			// built at, so delta is the whole drag and the related handles are shifted by it.
			geometryPoint.SetPosition(position);
			Vector2 delta = position - geometryPoint.Position.ToVector2();
			// Start, midpoint and end move together with the center because a center drag keeps
			// radius and angles.
			ArcGeometryPointProperty[] properties =
			{
				ArcGeometryPointProperty.Start,
				ArcGeometryPointProperty.Midpoint,
				ArcGeometryPointProperty.End
			};
			foreach (ArcGeometryPointProperty property in properties)
				geometryPoint
					.GetRelatedGeometryPoint(property)
					.SetPositionWithDelta(delta);
		}

		/// <summary>
		/// Acquires a <see cref="D2D.Geometry">geometry</see> representing the closed / open arc
		/// formed from the current <b>point</b> that will represent the new center of the arc and
		/// the specified source.
		/// </summary>
		/// <param name="source">The arc geometry-point mutation source.</param>
		/// <param name="point">The changing geometry point.</param>
		/// <returns>
		/// A <see cref="D2D.Geometry">geometry</see> representing the closed / open arc formed
		/// from the current <b>point</b> that will represent the new center of the arc and the
		/// specified source.
		/// </returns>
		private static D2D.Geometry BuildFigureWithCenter(GeometryPointMutationSource source, Point point)
		{
			// The preview keeps the source entity's radius and angles and places the arc at the
			// dragged point.
			var arcSource = (ArcGeometryPointMutationSource) source;
			return ArcBuilder
				.Make(new Arc2d(point, arcSource.Entity.Radius, arcSource.Entity.StartAngle, arcSource.Entity.SweepAngle));
		}

		/// <summary>
		/// Acquires a <see cref="Entity">entity</see> containing a certified geometry consisting
		/// of the current <b>point</b> as its center and the specified source as its radius,
		/// start-angle and sweep-angle.
		/// </summary>
		/// <param name="source">The arc geometry-point mutation source.</param>
		/// <param name="point">The changing geometry point.</param>
		/// <returns>
		/// A <see cref="Entity">entity</see> containing a certified geometry consisting of the
		/// current <b>point</b> as its center and the specified source as its radius, start-angle
		/// and sweep-angle.
		/// </returns>
		private static Entity BuildEntityWithCenter(GeometryPointMutationSource source, Point point)
		{
			var arcSource = (ArcGeometryPointMutationSource) source;
			// The built entity matches the preview, so what is released is what was shown.
			return arcSource.Entity.With(geometry: new Arc2d(point, arcSource.Entity.Radius, arcSource.Entity.StartAngle, arcSource.Entity.SweepAngle));
		}

		/// <summary>
		/// Acquires a <see cref="GeometryPoint"/> positioned at <see cref="ArcEntity.Center"/>,
		/// inserted into the specified <b>properties.</b>.
		/// </summary>
		/// <param name="properties">The build properties for the geometry point.</param>
		/// <param name="source">The arc geometry-point mutation source.</param>
		/// <returns>
		/// A <see cref="GeometryPoint"/> positioned at <see cref="ArcEntity.Center"/>,
		/// inserted into the specified <b>properties.</b>.
		/// </returns>
		private static GeometryPoint BuildCenter(GeometryPointBuildProperties properties, ArcGeometryPointMutationSource source)
		{
			var description = GeometryPointBuilder.BuildCenterGeometryPoint(properties.VisualBuilder.Editor, source.Entity.Center,
				properties.GeometryPointBrush, properties.BackgroundBrush, properties.IsVisible);
			// Center handle uses the move cursor and the lowest priority value, so it is drawn
			// above the other handles.
			return new GeometryPoint(properties.VisualBuilder, ArcGeometryPointProperty.Center, GeometryPointType.Center, source.Entity.Center, Cursors.SizeAll, description, null,
				TranslateCenter, BuildFigureWithCenter, BuildEntityWithCenter, null, source, ArcGeometryPointPriority.Center, -1);
		}

		//==========================================================================================
		// Start
		//==========================================================================================

		/// <summary>
		/// Translates the start of the arc by the specified <b>position</b> offset vector.
		/// </summary>
		/// <param name="geometryPoint">The start geometry point to be translated.</param>
		/// <param name="position">The translation offset vector.</param>
		private static void TranslateStart(GeometryPoint geometryPoint, Vector2 position)
		{
			var entity = (ArcEntity) geometryPoint.ParentVisual.Entity;
			// The dragged start is kept at least the minimum length from the end before anything
			// else uses it.
			Point constrained = position.ToPoint2d().GetPointConstrainedToMinimumLength(entity.End);
			geometryPoint.SetPosition(constrained.ToVector2());
			// End and bulge are kept, so the arc keeps its shape while its chord changes; the
			// midpoint and center handles follow the rebuilt arc.
			Arc2d arc = new Arc2d(constrained, entity.Geometry.End, entity.Geometry.Bulge);
			GeometryPoint midpoint = geometryPoint.GetRelatedGeometryPoint(ArcGeometryPointProperty.Midpoint);
			GeometryPoint center = geometryPoint.GetRelatedGeometryPoint(ArcGeometryPointProperty.Center);
			midpoint.SetPosition(arc.Middle.ToVector2());
			center.SetPosition(arc.Center.ToVector2());
		}

		/// <summary>
		/// Acquires a <see cref="D2D.Geometry">geometry</see> representing the closed / open arc
		/// formed from the specified <b>point</b> and the current source, which represents the
		/// position of the <see cref="GeometryPointProperty.Start"/> geometry point.
		/// </summary>
		/// <param name="source">The arc geometry-point mutation source.</param>
		/// <param name="point">The changing geometry point.</param>
		/// <returns>
		/// A <see cref="D2D.Geometry">geometry</see> representing the closed / open arc formed
		/// from the specified <b>point</b> and the current source, which represents the position
		/// of the <see cref="GeometryPointProperty.Start"/> geometry point.
		/// </returns>
		private static D2D.Geometry BuildFigureWithStart(GeometryPointMutationSource source, Point point)
		{
			var arcSource = (ArcGeometryPointMutationSource) source;
			return ArcBuilder
				.Make(new Arc2d(point.GetPointConstrainedToMinimumLength(arcSource.Entity.End), arcSource.Entity.End, arcSource.Entity.Geometry.Bulge));
		}

		/// <summary>
		/// Acquires a <see cref="Entity">entity</see> containing a certified geometry consisting
		/// of the specified <b>point</b> as its start and the specified source as its end and
		/// bulge.
		/// </summary>
		/// <param name="source">The arc geometry-point mutation source.</param>
		/// <param name="point">The changing geometry point.</param>
		/// <returns>
		/// A <see cref="Entity">entity</see> containing a certified geometry consisting of
		/// the specified <b>point</b> as its start and the specified source as its end and bulge.
		/// </returns>
		private static Entity BuildEntityWithStart(GeometryPointMutationSource source, Point point)
		{
			var arcSource = (ArcGeometryPointMutationSource) source;
			Point constrained = point.GetPointConstrainedToMinimumLength(arcSource.Entity.End);
			// Result matches TranslateStart and the preview for the same point.
			return arcSource.Entity.With(geometry: new Arc2d(constrained, arcSource.Entity.End, arcSource.Entity.Geometry.Bulge));
		}

		/// <summary>
		/// Acquires a <see cref="GeometryPoint"/> positioned at <see cref="ArcEntity.Start"/>,
		/// inserted into the specified <b>properties.</b>.
		/// </summary>
		/// <param name="properties">The build properties for the geometry point.</param>
		/// <param name="source">The arc geometry-point mutation source.</param>
		/// <returns>
		/// A <see cref="GeometryPoint"/> positioned at <see cref="ArcEntity.Start"/>,
		/// inserted into the specified <b>properties.</b>.
		/// </returns>
		private static GeometryPoint BuildStart(GeometryPointBuildProperties properties, ArcGeometryPointMutationSource source)
		{
			var description = GeometryPointBuilder.BuildStartGeometryPoint(properties.VisualBuilder.Editor, source.Entity.Start,
				properties.GeometryPointBrush, properties.IsVisible);
			return new GeometryPoint(properties.VisualBuilder, ArcGeometryPointProperty.Start, GeometryPointType.Start, source.Entity.Start, Cursors.Cross, description, null,
				TranslateStart, BuildFigureWithStart, BuildEntityWithStart, null, source, ArcGeometryPointPriority.Start, -1);
		}

		//==========================================================================================
		// Midpoint
		//==========================================================================================

		/// <summary>
		/// Translates the midpoint of the arc by the specified <b>position</b> offset vector.
		/// </summary>
		/// <param name="geometryPoint">The midpoint geometry point to be translated.</param>
		/// <param name="position">The translation offset vector.</param>
		private static void TranslateMiddle(GeometryPoint geometryPoint, Vector2 position)
		{
			var entity = (ArcEntity) geometryPoint.ParentVisual.Entity;
			// The drag position is projected to the closest valid midpoint, so the handle may not
			// sit under the cursor; only the center handle is moved as well, the ends stay.
			Arc2d arc = entity.Geometry.WithClosestMiddle(position.ToPoint2d());
			geometryPoint.SetPosition(arc.Middle.ToVector2());
			GeometryPoint center = geometryPoint.GetRelatedGeometryPoint(ArcGeometryPointProperty.Center);
			center.SetPosition(arc.Center.ToVector2());
		}

		/// <summary>
		/// Acquires a <see cref="D2D.Geometry">geometry</see> representing the closed / open arc
		/// formed from the specified <b>point</b> and the current source, which represents the
		/// position of the <see cref="GeometryPointProperty.Middle"/> geometry point.
		/// </summary>
		/// <param name="source">The arc geometry-point mutation source.</param>
		/// <param name="point">The changing geometry point.</param>
		/// <returns>
		/// A <see cref="D2D.Geometry">geometry</see> representing the closed / open arc formed
		/// from the specified <b>point</b> and the current source, which represents the position
		/// of the <see cref="GeometryPointProperty.Middle"/> geometry point.
		/// </returns>
		private static D2D.Geometry BuildFigureWithMiddle(GeometryPointMutationSource source, Point point)
		{
			var arcSource = (ArcGeometryPointMutationSource) source;
			return ArcBuilder
				.Make(arcSource.Entity.Geometry.WithClosestMiddle(point));
		}

		/// <summary>
		/// Acquires a <see cref="Entity">entity</see> containing a certified geometry consisting
		/// of the specified <b>point</b> as its mid-point and a bulge from the current source.
		/// </summary>
		/// <param name="source">The arc geometry-point mutation source.</param>
		/// <param name="point">The changing geometry point.</param>
		/// <returns>
		/// A <see cref="Entity">entity</see> containing a certified geometry consisting of
		/// the specified <b>point</b> as its mid-point and a bulge from the current source.
		/// </returns>
		private static Entity BuildEntityWithMiddle(GeometryPointMutationSource source, Point point)
		{
			var arcSource = (ArcGeometryPointMutationSource) source;
			// Uses the same projection as the preview and the drag, so all three agree.
			return arcSource.Entity.With(geometry: arcSource.Entity.Geometry.WithClosestMiddle(point));
		}

		/// <summary>
		/// Acquires a <see cref="GeometryPoint"/> positioned at <see cref="ArcEntity.Middle"/>,
		/// inserted into the specified <b>properties.</b>.
		/// </summary>
		/// <param name="properties">The build properties for the geometry point.</param>
		/// <param name="source">The arc geometry-point mutation source.</param>
		/// <returns>
		/// A <see cref="GeometryPoint"/> positioned at <see cref="ArcEntity.Middle"/>,
		/// inserted into the specified <b>properties.</b>.
		/// </returns>
		private static GeometryPoint BuildMiddle(GeometryPointBuildProperties properties, ArcGeometryPointMutationSource source)
		{
			var description = GeometryPointBuilder.BuildMidGeometryPoint(properties.VisualBuilder.Editor, source.Entity.Middle,
				properties.GeometryPointBrush, properties.BackgroundBrush, properties.IsVisible);
			return new GeometryPoint(properties.VisualBuilder, ArcGeometryPointProperty.Midpoint,
				GeometryPointType.Midpoint, source.Entity.Middle, Cursors.Cross, description, null,
				TranslateMiddle, BuildFigureWithMiddle, BuildEntityWithMiddle,
				null, source, ArcGeometryPointPriority.Middle, -1, null,
				entity => {
					var vector = ((ArcEntity) entity).Geometry.TangentAtT(0.5);
					return vector.Angle;
				});
		}

		//==========================================================================================
		// End
		//==========================================================================================

		/// <summary>
		/// Translates the <strong>end</strong> of the arc by the specified <b>position</b>
		/// offset vector.
		/// </summary>
		/// <param name="geometryPoint">The end geometry point to be translated.</param>
		/// <param name="position">The translation offset vector.</param>
		private static void TranslateEnd(GeometryPoint geometryPoint, Vector2 position)
		{
			// Get a translated end-point from the specified position:
			var entity = (ArcEntity) geometryPoint.ParentVisual.Entity;
			// The end is held at least the minimum length from the start, keeping a non-degenerate
			// chord.
			Point constrained = position.ToPoint2d().GetPointConstrainedToMinimumLength(entity.Start);
			geometryPoint.SetPosition(constrained.ToVector2());

			// Get the new mid-point from the specified start- and end-points:
			Arc2d arc = new Arc2d(entity.Geometry.Start, constrained, entity.Geometry.Bulge);
			GeometryPoint midpoint = geometryPoint.GetRelatedGeometryPoint(ArcGeometryPointProperty.Midpoint);
			GeometryPoint center = geometryPoint.GetRelatedGeometryPoint(ArcGeometryPointProperty.Center);

			// Update properties in the middle and center geometry points:
			midpoint.SetPosition(arc.Middle.ToVector2());
			center.SetPosition(arc.Center.ToVector2());
		}

		/// <summary>
		/// Preview for an end drag, built with the same constraint as the drag itself.
		/// </summary>
		private static D2D.Geometry BuildFigureWithEnd(GeometryPointMutationSource source, Point point)
		{
			var arcSource = (ArcGeometryPointMutationSource) source;
			Point constrained = point.GetPointConstrainedToMinimumLength(arcSource.Entity.Start);
			return ArcBuilder
				.Make(new Arc2d(arcSource.Entity.Geometry.Start, constrained, arcSource.Entity.Geometry.Bulge));
		}

		/// <summary>
		/// Builds the resulting entity from the same constrained end as the preview.
		/// </summary>
		private static Entity BuildEntityWithEnd(GeometryPointMutationSource source, Point point)
		{
			var arcSource = (ArcGeometryPointMutationSource) source;
			Point constrained = point.GetPointConstrainedToMinimumLength(arcSource.Entity.Start);
			return arcSource.Entity.With(geometry: new Arc2d(arcSource.Entity.Geometry.Start, constrained, arcSource.Entity.Geometry.Bulge));
		}

		/// <summary>
		/// Acquires a <see cref="GeometryPoint"/> positioned at <see cref="ArcEntity.End"/>,
		/// inserted into the specified <b>properties.</b>.
		/// </summary>
		/// <param name="properties">The build properties for the geometry point.</param>
		/// <param name="source">The arc geometry-point mutation source.</param>
		/// <returns>
		/// A <see cref="GeometryPoint"/> positioned at <see cref="ArcEntity.End"/>,
		/// inserted into the specified <b>properties.</b>.
		/// </returns>
		private static GeometryPoint BuildEnd(GeometryPointBuildProperties properties, ArcGeometryPointMutationSource source)
		{
			var description = GeometryPointBuilder.BuildEndGeometryPoint(properties.VisualBuilder.Editor, source.Entity.End,
				properties.GeometryPointBrush, properties.BackgroundBrush, properties.IsVisible);
			return new GeometryPoint(properties.VisualBuilder, ArcGeometryPointProperty.End, GeometryPointType.End, source.Entity.End, Cursors.Cross, description, null,
				TranslateEnd, BuildFigureWithEnd, BuildEntityWithEnd, null, source, ArcGeometryPointPriority.End, -1);
		}

		/// <summary>
		/// Creates the required number of <see cref="GeometryPoint"/> controls to control the
		/// geometry of the specified arc <see cref="ArcEntity">entity</see>. A geometry point
		/// of the type <see cref="ArcGeometryPointProperty.Center"/> controls the center-point
		/// of the arc. A geometry point of the type <see cref="ArcGeometryPointProperty.Start"/>
		/// controls the start-point of the arc. A geometry point of the type
		/// <see cref="ArcGeometryPointProperty.Midpoint"/> controls the mid-point of the arc. A
		/// geometry point of the type <see cref="ArcGeometryPointProperty.End"/> controls the
		/// end-point of the arc.
		/// </summary>
		/// <param name="properties">The properties of the geometry point(s).</param>
		/// <param name="entity">The arc entity whose geometry points are to be built.</param>
		/// <returns>
		/// The set of geometry points associated with the specified arc <see cref="ArcEntity">
		/// entity</see>.
		/// </returns>
		public static IEnumerable<GeometryPoint> Build(GeometryPointBuildProperties properties, ArcEntity entity)
		{
			// One source is shared by all four handles, so each builds from the same original
			// entity during a drag.
			var source = new ArcGeometryPointMutationSource(entity);
			yield return BuildCenter(properties, source);
			yield return BuildStart(properties, source);
			yield return BuildMiddle(properties, source);
			// The handles are produced lazily in the order center, start, midpoint, end; the
			// drawing order comes from the priorities instead.
			yield return BuildEnd(properties, source);
		}
	}
}
