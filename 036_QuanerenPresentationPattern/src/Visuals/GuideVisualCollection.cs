/*
 * Keeps the guide markers of a pattern editor (crosses, angled crosses and dashed circles) as an
 * observable collection and builds the Direct2D render descriptions that draw them. Each add or
 * remove goes through the editor's undo/redo manager; every DualAction call here passes the
 * inverse action before the forward one. Visuals are also filed per editable pattern in a
 * dictionary, so RestoreCollection can swap in the guides of another pattern. View changes rebuild
 * every visual with fresh geometry, except while the Pan state is active; leaving Pan triggers one
 * rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Data;
using Quaneren.Presentation.Pattern.Elements.Arc;
using Quaneren.Presentation.Pattern.Elements.Bezier;
using Quaneren.Presentation.Pattern.Elements.Poly;
using Quaneren.Presentation.Pattern.States;
using SharpDX;
using SharpDX.Direct2D1;
using AntialiasMode = SharpDX.Direct2D1.AntialiasMode;
using CapStyle = SharpDX.Direct2D1.CapStyle;
using DashStyle = SharpDX.Direct2D1.DashStyle;
using Point = System.Windows.Point;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Pattern.Visuals
{
	public class GuideVisualCollection : ObservableCollection<GuideVisual>
	{
		public IEditor Editor { get; }

		/// <summary>
		/// Returns a new array on each read; Direct2D reads custom dash entries as alternating dash
		/// and gap lengths in stroke-width units.
		/// </summary>
		public static float[] DashArray => new float[]{10f,4f,3f,4f,3f,4f};

		/// <summary>
		/// Visuals keyed by the PersistentId of the pattern being edited when they were added;
		/// AddToCollection and RemoveFromCollection always use the current pattern's id.
		/// </summary>
		private readonly Dictionary<Guid, List<GuideVisual>> _collections = new Dictionary<Guid, List<GuideVisual>>();

		#region Constructor

		public GuideVisualCollection(IEditor editor)
		{
			Editor = editor ?? throw new ArgumentNullException(nameof(editor));
			// ViewChanged is not subscribed here; Editor_ChangesCompleted subscribes it.
			Editor.ChangesCompleted += Editor_ChangesCompleted;
			Editor.CurrentStateChanged += Editor_CurrentStateChanged;
		}

		/// <summary>
		/// Detaches all three handlers this class can attach; it does not clean up or remove the
		/// visuals themselves.
		/// </summary>
		public void Cleanup()
		{
			Editor.ChangesCompleted -= Editor_ChangesCompleted;
			Editor.CurrentStateChanged -= Editor_CurrentStateChanged;
			Editor.Canvas.Viewer.ViewChanged -= Viewer_ViewChanged;
		}

		/// <summary>
		/// Runs at most once: it unsubscribes itself, so view-change rebuilds start only after the
		/// editor's first ChangesCompleted and are never attached twice.
		/// </summary>
		private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
		{
			Editor.ChangesCompleted -= Editor_ChangesCompleted;
			Editor.Canvas.Viewer.ViewChanged += Viewer_ViewChanged;
		}

		/// <summary>
		/// Visuals rebuilt while panning are drawn shifted by the panning vector, so leaving Pan
		/// rebuilds them at their stored positions.
		/// </summary>
		private void Editor_CurrentStateChanged(object sender, StateEventArgs e)
		{
			if (e.PreviousState is Pan)
			{
				RebuildGuides();
			}
		}

		/// <summary>
		/// View changes during Pan are skipped and handled by the single rebuild when Pan ends.
		/// </summary>
		private void Viewer_ViewChanged(object sender, EventArgs e)
		{
			if (Editor.CurrentState is Pan)
			{
				return;
			}

			RebuildGuides();
		}

		#endregion

		#region Basic Static Render Descriptions

		/// <summary>
		/// Builds one dashed line with a new StrokeStyle on every call. The opacity default of 1
		/// draws it fully opaque.
		/// </summary>
		private static RenderDescription GetLineRenderDescription(Vector2 point1, Vector2 point2, int brush, AntialiasMode antialiasMode = AntialiasMode.Aliased, float opacity = 1.0f)
		{
			Geometry line = LineBuilder.Make(point1, point2, 0f);

			// create the stroke style (dash style) for the line
			var strokeStyleProperties = new StrokeStyleProperties
			{
				DashStyle = DashStyle.Custom,
				StartCap = CapStyle.Square,
				EndCap = CapStyle.Square,
				DashCap = CapStyle.Square,
			};
			var dashStyle = new StrokeStyle(ResourceManager.Direct2DFactory, strokeStyleProperties, DashArray);

			var element = new GeometryElement(line, brush, strokeStyle: dashStyle) { Opacity = opacity };
			return new RenderDescription(element)
			{
				AntialiasMode = antialiasMode,
				Flags = RenderDescriptionFlags.None,
				RenderingGroup = PatternRenderingGroups.GuidePoints,
				ZOrder = PatternRenderingZOrders.GuidePoint
			};
		}

		/// <summary>
		/// Takes the absolute value, so negative angles fold onto positive ones, e.g. -π/2 gives
		/// π/2 and returns true. Tolerance is 0.01 radians. No wrapping is done, so 2π returns
		/// false.
		/// </summary>
		private static bool IsAngleOnAxis(double angle)
		{
			double normAngle = Math.Abs(angle);
			return Math.Abs(normAngle) < 0.01 ||
			       Math.Abs(normAngle - Math.PI / 2) < 0.01 ||
			       Math.Abs(normAngle - Math.PI) < 0.01 ||
			       Math.Abs(normAngle - 3 * Math.PI / 2) < 0.01;
		}

		/// <summary>
		/// Produces four rays and a centre marker, five descriptions in all. As an iterator,
		/// nothing runs until the result is enumerated, so the scale factor and canvas size are
		/// read at that time, not when the visual is created.
		/// </summary>
		private static IEnumerable<RenderDescription> GetCrossGuideRenderDescriptionsWithoutOffset(CrossGuideParameter parameter)
		{
			Point2d position = parameter.Position;
			// Converts the screen-pixel guide size to canvas units, e.g. GuidePointSize 8 at
			// ScaleFactor 2 gives 4. This is both the gap before each ray and the marker size.
			float offset = parameter.Editor.GuidePointSize / parameter.Editor.Canvas.Viewer.ScaleFactor;
			var (canvasBoundRenderMin, canvasBoundRenderMax) =
				parameter.Editor.Canvas.Viewer.GetCanvasBounds(new RectangleF(0, 0, (float)parameter.Editor.Canvas.ActualWidth,
					(float)parameter.Editor.Canvas.ActualHeight));
			var bottomLeft = canvasBoundRenderMin;
			var topRight = canvasBoundRenderMax;
			var topLeft = new Vector2(topRight.X, bottomLeft.Y);
			var bottomRight = new Vector2(bottomLeft.X, topRight.Y);
			// Five times the largest distance from the position to any corner of the visible
			// canvas, so each ray runs past the viewport even when the guide lies outside it.
			double maximumLineLength = new[]
			{
				(bottomLeft - position.ToVector2()).Length(), (bottomRight - position.ToVector2()).Length(),
				(topRight - position.ToVector2()).Length(), (topLeft - position.ToVector2()).Length()
			}.Max() * 5d;

			int brush = parameter.Editor.Brushes.Common[PatternBrush.MeasureLine];
			// Axis-aligned rays are drawn aliased; any other angle is antialiased per primitive.
			var antialiasMode = IsAngleOnAxis(parameter.Angle) ? AntialiasMode.Aliased : AntialiasMode.PerPrimitive;
			// Four rays at Angle, Angle + π/2, Angle + π and Angle + 3π/2, each starting offset
			// away from the centre so the marker stays clear.
			for (double angle = 0; angle < Math.PI * 2; angle += Math.PI / 2)
			{
				Vector2 point1 = new Point2d(position.X + offset, position.Y).RotateAbout(position,
					parameter.Angle + angle).ToVector2();
				Vector2 point2 = new Point2d(position.X + offset + maximumLineLength, position.Y).RotateAbout(position,
					parameter.Angle + angle).ToVector2();
				yield return GetLineRenderDescription(point1, point2, brush, antialiasMode, parameter.Opacity);
			}

			yield return GetTargetRenderDescription(position, offset, brush, parameter.Opacity);
		}

		/// <summary>
		/// Offset values within 0.001 of zero give a single cross.
		/// </summary>
		private static IEnumerable<RenderDescription> GetCrossGuideRenderDescriptions(CrossGuideParameter parameter)
		{
			if (Math.Abs(parameter.Offset) < .001)
			{
				foreach (var renderDescription in GetCrossGuideRenderDescriptionsWithoutOffset(parameter))
				{
					yield return renderDescription;
				}
			}
			else
			{
				// Two crosses are placed diagonally opposite, then rotated with the guide. For
				// example, position (0,0), offset 2 and angle 0 give crosses at (2,2) and (-2,-2).
				var point1 = new Point2d(parameter.Position.X + parameter.Offset, parameter.Position.Y + parameter.Offset);
				var point2 = new Point2d(parameter.Position.X - parameter.Offset, parameter.Position.Y - parameter.Offset);

				point1 = point1.RotateAbout(parameter.Position, parameter.Angle);
				point2 = point2.RotateAbout(parameter.Position, parameter.Angle);

				// The offset is kept in the new parameters but ignored, since each cross is built
				// by the no-offset method.
				var parameter1 = new CrossGuideParameter(parameter.Editor, point1, parameter.Angle, parameter.Offset, parameter.Opacity);
				var parameter2 = new CrossGuideParameter(parameter.Editor, point2, parameter.Angle, parameter.Offset, parameter.Opacity);

				foreach (var renderDescription in GetCrossGuideRenderDescriptionsWithoutOffset(parameter1))
				{
					yield return renderDescription;
				}

				foreach (var renderDescription in GetCrossGuideRenderDescriptionsWithoutOffset(parameter2))
				{
					yield return renderDescription;
				}
			}
		}


		/// <summary>
		/// Radius is in canvas units, so the circle scales with zoom. The circle is always
		/// antialiased and has no opacity setting.
		/// </summary>
		private static RenderDescription MakeCircleRenderDescription(Point2d point, double radius, int brush)
		{
			Geometry circle = CircleBuilder.Make(point.ToVector2(), (float)radius);

			// create the stroke style (dash style) for the circle
			var strokeStyleProperties = new StrokeStyleProperties
			{
				DashStyle = DashStyle.Custom,
				StartCap = CapStyle.Square,
				EndCap = CapStyle.Square,
				DashCap = CapStyle.Square,
			};
			var dashStyle = new StrokeStyle(ResourceManager.Direct2DFactory, strokeStyleProperties, DashArray);

			var element = new GeometryElement(circle, brush, strokeStyle: dashStyle);
			return new RenderDescription(element)
			{
				AntialiasMode = AntialiasMode.PerPrimitive,
				Flags = RenderDescriptionFlags.None,
				RenderingGroup = PatternRenderingGroups.GuidePoints,
				ZOrder = PatternRenderingZOrders.GuidePoint
			};
		}

		private static IEnumerable<RenderDescription> GetCircleGuideRenderDescriptions(CircleGuideParameter parameter)
		{
			// Screen-pixel marker size converted to canvas units, as for crosses.
			float targetSize = parameter.Editor.GuidePointSize / parameter.Editor.Canvas.Viewer.ScaleFactor;

			int brush = parameter.Editor.Brushes.Common[PatternBrush.MeasureLine];
			yield return MakeCircleRenderDescription(parameter.Position, parameter.Radius, brush);
			yield return GetTargetRenderDescription(parameter.Position, targetSize, brush);
		}

		/// <summary>
		/// Draws a diamond whose corners lie size units from the point along each axis. The stroke
		/// width comes from the view.
		/// </summary>
		public static RenderDescription GetTargetRenderDescription(Point2d point, double size, int brush, float opacity = 1.0f)
		{
			Geometry GetTarget()
			{
				// Built around the origin; repeating the first point closes the outline.
				var circleTarget = new[]
				{
					new Point2d(-size, 0),
					new Point2d(0, -size),
					new Point2d(size, 0),
					new Point2d(0, size),
					new Point2d(-size, 0)
				};
				var translate = PolylineBuilder.Make(circleTarget.ToList());
				// Moves the diamond from the origin to the target point.
				var transformedGeometry = new TransformedGeometry(ResourceManager.Direct2DFactory, translate,
					Matrix3x2.Translation(point.ToVector2()));

				return transformedGeometry;
			}

			var geometryElement = new GeometryElement(GetTarget(), brush,
				strokeWidthOptions: GeometryStrokeWidthOptions.UseMaskingStrokeWidthFromView) { Opacity = opacity };
			return new RenderDescription(geometryElement)
			{
				AntialiasMode = AntialiasMode.PerPrimitive,
				Flags = RenderDescriptionFlags.None,
				RenderingGroup = PatternRenderingGroups.GuidePoints,
				ZOrder = PatternRenderingZOrders.GuidePoint
			};
		}

		#endregion

		#region Helper functions

		/// <summary>
		/// Matches by screen distance through TryGet, so the first visual within the hit radius is
		/// removed, even if it is not the one originally added there. Positions with no hit are
		/// ignored.
		/// </summary>
		private void TryRemoveGuideVisual(Point2d position)
		{
			var visual = TryGet(position);
			if (visual == null)
			{
				return;
			}
			visual.Cleanup();
			Remove(visual);
			RemoveFromCollection(visual);
		}

		private void AddToCollection(GuideVisual visual)
		{
			// The first visual for a pattern creates that pattern's list.
			var id = Editor.EditingSource.EditablePattern.PersistentId;
			if (_collections.TryGetValue(id, out var list))
			{
				list.Add(visual);
			}
			else
			{
				_collections.Add(id, new List<GuideVisual>{visual});
			}
		}

		private void RemoveFromCollection(GuideVisual visual)
		{
			// Only the current pattern's list is searched. A visual filed under another id stays
			// there.
			var id = Editor.EditingSource.EditablePattern.PersistentId;
			if (_collections.TryGetValue(id, out var list))
			{
				list.Remove(visual);
			}
		}

		/// <summary>
		/// Shows the guides stored for the given pattern id in place of the current ones. Removal
		/// uses Remove rather than Clear, so the overridden ClearItems does not record an undo
		/// step. The old visuals are not cleaned up, because they stay filed under their own
		/// pattern.
		/// </summary>
		public void RestoreCollection(Guid id)
		{
			if (this.Any())
			{
				Editor.Canvas.RemoveRenderDescriptions(this.SelectMany(v => v.RenderDescriptions), false);
				foreach (var visual in this.ToList())
				{
					Remove(visual);
				}
			}

			// An unknown id leaves the collection empty.
			if (!_collections.TryGetValue(id, out var collection))
			{
				return;
			}

			foreach (var visual in collection)
			{
				Add(visual);
			}

			Editor.Canvas.AddRenderDescriptions(collection.SelectMany(v => v.RenderDescriptions));
		}

		/// <summary>
		/// Cleans up and removes every filed visual of every pattern, then forgets all ids.
		/// Removing a visual that is not currently shown does nothing to the collection.
		/// </summary>
		public void ClearCollections()
		{
			if (this.Any())
			{
				Editor.Canvas.RemoveRenderDescriptions(this.SelectMany(v => v.RenderDescriptions), false);
			}

			foreach (var visual in _collections.Values.SelectMany(l => l))
			{
				visual.Cleanup();
				Remove(visual);
			}

			_collections.Clear();
		}

		#endregion

		#region Normal Guides

		/// <summary>
		/// Recreates a plain cross (angle 0, no offset, full opacity). Used for redo and for
		/// restoring removed guides.
		/// </summary>
		private void AddNormalGuideUndoAction(Point2d data)
		{
			var crossParameter = new CrossGuideParameter(Editor, data, 0, 0, 1);
			var normalVisual = new NormalGuideVisual(Editor, data, GetCrossGuideRenderDescriptionsWithoutOffset(crossParameter));
			Add(normalVisual);
			AddToCollection(normalVisual);
		}

		private void RemoveNormalGuideUndoAction(Point2d data)
		{
			TryRemoveGuideVisual(data);
		}

		public void AddNormalGuide(Point2d point)
		{
			// Records the add with its inverse, which removes the guide by hit-testing the same
			// point.
			Editor.UndoRedoManager.DualAction(point, RemoveNormalGuideUndoAction,
				AddNormalGuideUndoAction, new AddRemoveGuideReport(GuideType.Normal, GuideOperation.Add, point));
		}

		#endregion

		#region Angle Guides

		/// <summary>
		/// Creates an angled cross tagged with the Angle property.
		/// </summary>
		private void AddAngleGuideUndoAction(AddRemoveAngleGuideUndoData data)
		{
			var crossParameter = new CrossGuideParameter(Editor, data.Position, data.Angle, 0f, 1f);
			var normalVisual = new AngleGuideVisual(Editor, GuideVisualProperty.Angle, data.Position, data.Angle,
				GetCrossGuideRenderDescriptionsWithoutOffset(crossParameter));
			Add(normalVisual);
			AddToCollection(normalVisual);
		}

		private void RemoveAngleGuideUndoAction(AddRemoveAngleGuideUndoData data)
		{
			TryRemoveGuideVisual(data.Position);
		}

		public void AddAngleGuide(Point2d point, double angle)
		{
			Editor.UndoRedoManager.DualAction(
				new AddRemoveAngleGuideUndoData(point, angle), RemoveAngleGuideUndoAction,
				AddAngleGuideUndoAction, new AddRemoveGuideReport(GuideType.Angle, GuideOperation.Add, point, angle));
		}

		#endregion

		#region TangentGuide

		private static double? GetBezierEntityAngle(IInteractivePoint interactivePoint)
		{
			// Start and handle points take the angle of the end vector on their side. Other points
			// take the direction at their t value, or at t = 0.5 if they have none.
			var entity = (BezierEntity)interactivePoint.ParentVisual.Entity;
			var enumValue = interactivePoint.Property;
			if (enumValue != null 
			    && enumValue is BezierGeometryPointProperty point)
			{
				// if the point is at the end of the curve
				// its just the angle of the entity at either end
				if (point == BezierGeometryPointProperty.Start ||
				    point == BezierGeometryPointProperty.StartHandle)
				{
					return entity.StartVector.Angle;
				}
				if (point == BezierGeometryPointProperty.End ||
				    point == BezierGeometryPointProperty.EndHandle)
				{
					return entity.EndVector.Angle;
				}
			}

			// get a position
			double tVal = interactivePoint.HasPositionTValue ? interactivePoint.PositionTValue : 0.5;
			// Splitting at tVal makes the first piece end at that point, so its end vector gives
			// the curve direction there.
			var split = entity.Split(new[] { tVal }, 0.001).Result;
			return split.First().EndVector.Angle;
		}

		/// <summary>
		/// A snap point stands for the whole group and resolves to the point halfway along the arc
		/// length. Any other point uses its own position.
		/// </summary>
		private static Point2d GetBezierGroupClosestPoint(IInteractivePoint interactivePoint)
		{
			if (interactivePoint is SnapPoint)
			{
				var entity = (BezierGroupEntity)interactivePoint.ParentVisual.Entity;
				double length = entity.GetArcLength() / 2;
				return entity.Geometry.PointAtDistance(length);
			}

			return interactivePoint.Position;
		}

		/// <summary>
		/// Control points run in groups of three, with on-curve points at multiples of three and
		/// handles beside them. This maps a handle to its on-curve point, e.g. 4 → 3, 5 → 6, 6 → 6.
		/// </summary>
		private static int GetCurvePointIndex(int controlIndex)
		{
			if (controlIndex % 3 == 0)
			{
				return controlIndex;
			}
			if ((controlIndex - 1) % 3 == 0)
			{
				return controlIndex - 1;
			}
			if ((controlIndex + 1) % 3 == 0)
			{
				return controlIndex + 1;
			}
			return -1;
		}

		/// <summary>
		/// Maps an index linearly to a curve parameter, e.g. index 3 of 7 points gives t = 3/6 =
		/// 0.5.
		/// </summary>
		private static double GetAngleAtIndex(BezierGroupEntity entity, int index, int count)
		{
			var value = (double) index / (count - 1);
			return entity.Curve.TangentAtT(value).Angle;
		}

		private static double? GetBezierGroupEntityAngle(IInteractivePoint interactivePoint)
		{
			var entity = (BezierGroupEntity)interactivePoint.ParentVisual.Entity;
			var points = entity.Geometry.ControlPoints.ToList();
			// Index -1 is a point not tied to a control point: its t is found by closest-point
			// search.
			if (interactivePoint.PointIndex == -1)
			{
				var point = GetBezierGroupClosestPoint(interactivePoint);
				double tVal = entity.Curve.GetClosestTval(point);
				return entity.Curve.TangentAtT(tVal).Angle;
			}

			// The first on-curve point and its handle take the start direction; the last two
			// indices take the end direction.
			if (interactivePoint.PointIndex == 0 || interactivePoint.PointIndex == 1)
			{
				return entity.StartVector.Angle;
			}

			if (interactivePoint.PointIndex == points.Count - 1 ||
			    interactivePoint.PointIndex == points.Count - 2)
			{
				return entity.EndVector.Angle;
			}

			int curveIndex = GetCurvePointIndex(interactivePoint.PointIndex);
			return curveIndex == -1 ? 0 : GetAngleAtIndex(entity, curveIndex, points.Count);
		}

		private static double? GetSplineEntityAngle(IInteractivePoint interactivePoint)
		{
			var entity = (SplineEntity)interactivePoint.ParentVisual.Entity;
			// Splines are always resolved through the closest parameter to the position, whatever
			// the point's index.
			double tVal = entity.Curve.GetClosestTval(interactivePoint.Position);
			return entity.Curve.TangentAtT(tVal).Angle;
		}

		private static double? GetArcEntityAngle(IInteractivePoint interactivePoint)
		{
			var entity = (ArcEntity)interactivePoint.ParentVisual.Entity;

			var enumValue = interactivePoint.Property;
			// Only the start, end and midpoint properties have a tangent; any other arc point
			// gives 0.
			if (enumValue != null 
			    && enumValue is ArcGeometryPointProperty point)
			{
				// if the point is at the end of the curve
				// its just the angle of the entity at either end
				if (point == ArcGeometryPointProperty.Start)
					return entity.Curve.TangentAtT(0).Angle;
				if (point == ArcGeometryPointProperty.End)
					return entity.Curve.TangentAtT(1).Angle;
				if (point == ArcGeometryPointProperty.Midpoint)
					return entity.Curve.TangentAtT(.5).Angle;
				
			}
			return 0;
		}

		private static double? GetLineEntityAngle(IInteractivePoint interactivePoint)
		{
			var entity = (LineEntity)interactivePoint.ParentVisual.Entity;
			// A line has one direction, so every point on it gets the start vector angle.
			return entity.StartVector.Angle;
		}

		private static double? GetPolyEntityAngle(IInteractivePoint interactivePoint)
		{
			var entity = (PolyEntity)interactivePoint.ParentVisual.Entity;
			int pointIndex = interactivePoint.PointIndex;
			switch (pointIndex)
			{
				// A point off the vertices takes the direction of its nearest segment, or 0 if
				// none is found.
				case -1:
				{
					int segment = entity.Geometry.ClosestSegment(interactivePoint.Position);
					if (segment == -1)
					{
						return 0;
					}
					return entity.Geometry.Segments.ElementAt(segment).V.Angle;
				}
				case 0:
					return entity.StartVector.Angle;
				// A vertex takes the direction of the segment arriving at it, e.g. index 2 uses
				// the vector from vertex 1 to vertex 2.
				default:
				{
					var previous = entity.Geometry[interactivePoint.PointIndex - 1];
					var current = entity.Geometry[interactivePoint.PointIndex];
					var tangentVector = (current - previous);
					return tangentVector.Angle;
				}
			}
		}

		/// <summary>
		/// Dispatches on the entity type. Ellipses and discrete entities return their rotation, and
		/// unknown entities return 0.
		/// </summary>
		public static double? GetTangentAngle(IInteractivePoint interactivePoint)
		{
			switch (interactivePoint.ParentVisual.Entity)
			{
				case BezierEntity _:
					return GetBezierEntityAngle(interactivePoint);
				case BezierGroupEntity _:
					return GetBezierGroupEntityAngle(interactivePoint);
				case SplineEntity _:
					return GetSplineEntityAngle(interactivePoint);
				case ArcEntity _:
					return GetArcEntityAngle(interactivePoint);
				case LineEntity _:
					return GetLineEntityAngle(interactivePoint);
				case PolyEntity _:
					return GetPolyEntityAngle(interactivePoint);
				case EllipseEntity ellipseEntity:
					return ellipseEntity.Rotation;
				case DiscreteEntity discreteEntity:
					return discreteEntity.Rotation;
				default:
					return 0;
			}
		}

		/// <summary>
		/// A match needs a position within 0.01 canvas units and an angle within 0.001 radians.
		/// </summary>
		private bool HasAngleGuide(Point2d position, double angle)
		{
			if (Count == 0)
			{
				return false;
			}
			return this.OfType<AngleGuideVisual>().Any(g => g.Position.IsWithinCircle(position, .01) && Math.Abs(g.Angle - angle) < .001);
		}

		/// <summary>
		/// Builds tangent-aligned crosses at the interactive point plus the displacement. A null
		/// point uses the origin and angle 0. Offsets under 0.01 in magnitude give one cross with
		/// no duplicate check.
		/// </summary>
		private IEnumerable<GuideVisual> MakeTangentGuides(IInteractivePoint interactivePoint, Point2d displacement, double offset)
		{
			double angle = interactivePoint != null ? GetTangentAngle(interactivePoint) ?? 0 : 0;
			var position = interactivePoint?.Position ?? Point2d.Zero;
			var point = position + displacement;
			if (Math.Abs(offset) < .01)
			{
				yield return new AngleGuideVisual(Editor, GuideVisualProperty.Tangent, point, angle,
					GetCrossGuideRenderDescriptionsWithoutOffset(new CrossGuideParameter(Editor, point, angle, 0)));
			}
			else
			{
				// Two diagonal points rotated by the tangent angle, as in
				// GetCrossGuideRenderDescriptions.
				var point1 = new Point2d(point.X + offset, point.Y + offset);
				var point2 = new Point2d(point.X - offset, point.Y - offset);

				point1 = point1.RotateAbout(point, angle);
				point2 = point2.RotateAbout(point, angle);

				// Because this is an iterator, the check runs while the caller is adding guides,
				// so point2 is also checked against the guide just added at point1.
				if (!HasAngleGuide(point1, angle))
				{
					yield return new AngleGuideVisual(Editor, GuideVisualProperty.Tangent, point1, angle,
						GetCrossGuideRenderDescriptionsWithoutOffset(new CrossGuideParameter(Editor, point1, angle, 0)));    
				}

				if (!HasAngleGuide(point2, angle))
				{
					yield return new AngleGuideVisual(Editor, GuideVisualProperty.Tangent, point2, angle,
						GetCrossGuideRenderDescriptionsWithoutOffset(new CrossGuideParameter(Editor, point2, angle, 0)));    
				}
			}
		}

		private void AddTangentGuideUndoAction(AddRemoveTangentGuideUndoData data)
		{
			// Each yielded visual is added before the next is produced.
			foreach (var visual in MakeTangentGuides(data.InteractivePoint, data.Displacement, data.Offset))
			{
				Add(visual);
				AddToCollection(visual);
			}
		}

		/// <summary>
		/// Recomputes the added positions from the point's current tangent angle and the
		/// displacement. Hits are found by screen distance, so a guide is removed only if it lies
		/// within the hit distance of those positions.
		/// </summary>
		private void RemoveTangentGuideUndoAction(AddRemoveTangentGuideUndoData data)
		{
			// Offsets of 0.01 or less take the single-guide branch.
			var point = (data.InteractivePoint?.Position ?? Point2d.Zero) + data.Displacement;
			if (data.Offset > 0.01)
			{
				double angle = data.InteractivePoint != null ? GetTangentAngle(data.InteractivePoint) ?? 0 : 0;
				var point1 = new Point2d(point.X + data.Offset, point.Y + data.Offset);
				var point2 = new Point2d(point.X - data.Offset, point.Y - data.Offset);
				point1 = point1.RotateAbout(point, angle);
				point2 = point2.RotateAbout(point, angle);
				TryRemoveGuideVisual(point1);
				TryRemoveGuideVisual(point2);
			}
			else
			{
				TryRemoveGuideVisual(point);
			}
		}

		public void AddTangentGuide(IInteractivePoint interactivePoint, Point2d displacement, double offset)
		{
			// The report records the point's undisplaced position, or the origin if the point is
			// null.
			Editor.UndoRedoManager.DualAction(
				new AddRemoveTangentGuideUndoData(interactivePoint, displacement, offset), RemoveTangentGuideUndoAction,
				AddTangentGuideUndoAction, 
				new AddRemoveGuideReport(GuideType.Tangent, GuideOperation.Add, interactivePoint?.Position ?? Point2d.Zero, offset: offset));
		}

		#endregion

		#region Distance Guides

		private void AddDistanceGuideUndoAction(AddRemoveDistanceGuideUndoData data)
		{
			// The circle and its centre marker are built from the stored position and radius.
			var circleParameter = new CircleGuideParameter(Editor, data.Position, data.Radius, 1f);
			var distanceVisual = new DistanceGuideVisual(Editor, data.Position, data.Radius, GetCircleGuideRenderDescriptions(circleParameter));
			Add(distanceVisual);
			AddToCollection(distanceVisual);
		}

		private void RemoveDistanceGuideUndoAction(AddRemoveDistanceGuideUndoData data)
		{
			TryRemoveGuideVisual(data.Position);
		}

		public void AddDistanceGuide(Point2d point, double radius)
		{
			Editor.UndoRedoManager.DualAction(
				new AddRemoveDistanceGuideUndoData(point, radius), RemoveDistanceGuideUndoAction,
				AddDistanceGuideUndoAction, 
				new AddRemoveGuideReport(GuideType.Distance, GuideOperation.Add, point, radius: radius));
		}

		#endregion

		#region Render descriptions

		/// <summary>
		/// Only cross and circle parameters are supported; any other type throws.
		/// </summary>
		public static IEnumerable<RenderDescription> GetRenderDescriptions(GuideParameter parameter)
		{
			switch (parameter)
			{
				case CrossGuideParameter crossGuideParameter:
					return GetCrossGuideRenderDescriptions(crossGuideParameter);
				case CircleGuideParameter circleGuideParameter:
					return GetCircleGuideRenderDescriptions(circleGuideParameter);
				default: throw new ArgumentOutOfRangeException(nameof(parameter));
			}
		}

		/// <summary>
		/// Returns a new visual with freshly built geometry and the same data. During Pan the drawn
		/// position is shifted by the panning vector, but the stored position is not. Unknown guide
		/// types throw.
		/// </summary>
		private GuideVisual RebuildGuide(GuideVisual guide)
		{
			Point2d position = guide.Position;
			if (Editor.CurrentState is Pan)
			{
				position += Editor.Canvas.Viewer.GetCanvasPanningVector().ToPoint2d();
			}
			switch (guide)
			{
				case NormalGuideVisual normalGuide:
				{
					var renderDescriptions = GetRenderDescriptions(new CrossGuideParameter(Editor, position, 0, 0, 1));
					return new NormalGuideVisual(Editor, normalGuide.Position, renderDescriptions);
				}
				case AngleGuideVisual angleGuide:
				{
					var renderDescriptions = GetRenderDescriptions(new CrossGuideParameter(Editor, position, angleGuide.Angle, 0, 1));
					// The original property is kept, so tangent guides stay tagged as tangents.
					return new AngleGuideVisual(Editor, (GuideVisualProperty)angleGuide.Property, angleGuide.Position, angleGuide.Angle, renderDescriptions);
				}
				case DistanceGuideVisual distanceGuide:
				{
					var renderDescriptions = GetRenderDescriptions(new CircleGuideParameter(Editor, position, distanceGuide.Radius, 1));
					return new DistanceGuideVisual(Editor, distanceGuide.Position, distanceGuide.Radius, renderDescriptions);
				}
				default: throw new NotSupportedException();
			}
		}

		private void RebuildGuides()
		{
			if (Count == 0)
			{
				return;
			}
			// ToList forces every replacement to be built before any old visual is removed.
			var visuals = this.Select(RebuildGuide).Where(c => c != null).ToList();
			foreach (var visual in this.ToList())
			{
				visual.Cleanup();
				Remove(visual);
				// New visuals are filed under the current pattern, whatever pattern held the old
				// ones.
				RemoveFromCollection(visual);
			}
			visuals.ForEach(v =>
			{
				Add(v);
				AddToCollection(v);
			});
		}

		#endregion

		#region Undos

		private void AddGuidesUndoAction(AddRemoveGuidesUndoData data)
		{
			// Restores guides by recreating them from their data. AngleGuideVisual entries,
			// tangent ones included, come back through AddAngleGuideUndoAction, which tags them as
			// Angle.
			foreach (var guide in data.Visuals)
			{
				switch (guide)
				{
					case NormalGuideVisual normal:
						AddNormalGuideUndoAction(normal.Position);
						break;
					case AngleGuideVisual angle:
						AddAngleGuideUndoAction(new AddRemoveAngleGuideUndoData(angle.Position, angle.Angle));
						break;
					case DistanceGuideVisual distance:
						AddDistanceGuideUndoAction(new AddRemoveDistanceGuideUndoData(distance.Position, distance.Radius));
						break;
				}	
			}
		}

		private void RemoveGuidesUndoAction(AddRemoveGuidesUndoData data)
		{
			// Iterates a snapshot because the collection is changed inside the loop.
			foreach (var visual in this.ToArray())
			{
				visual.Cleanup();
				Remove(visual);
				RemoveFromCollection(visual);
			}

			// Calls the base implementation directly; the override below would otherwise record
			// another undo step.
			base.ClearItems();
		}

		/// <summary>
		/// Clear() is routed through the undo manager as one undoable step. An empty collection
		/// records nothing.
		/// </summary>
		protected override void ClearItems()
		{
			if (!this.Any())
			{
				return;
			}
			Editor.UndoRedoManager.DualAction(
				new AddRemoveGuidesUndoData(this), AddGuidesUndoAction,
				RemoveGuidesUndoAction, new AddRemoveGuideReport(this));
		}

		#endregion

		#region Base Functionality

		/// <summary>
		/// Compares in screen space, so the hit radius is GuidePointSize pixels at any zoom. For
		/// example, with size 8 a guide 5 pixels away matches. The first match in collection order
		/// wins.
		/// </summary>
		public GuideVisual TryGet(Point2d position)
		{
			var viewPosition1 = Editor.Canvas.Viewer.GetViewPoint(position.ToVector2());

			return this.FirstOrDefault(v =>
			{
				var viewPosition2 = Editor.Canvas.Viewer.GetViewPoint(v.Position.ToVector2());
				var distance = (viewPosition2 - viewPosition1).Length();
				return distance <= Editor.GuidePointSize;
			});
		}

		/// <summary>
		/// Takes a screen point and converts it to canvas coordinates first.
		/// </summary>
		public GuideVisual TryGet(Point point)
		{
			return TryGet(Editor.Canvas.Viewer.GetCanvasPoint(point.ToVector2()).ToPoint2d());
		}

		/// <summary>
		/// Inverse of a single removal: recreates the guide from its type and data. Other types are
		/// ignored.
		/// </summary>
		private void AddGuideUndoAction(GuideVisual data)
		{
			switch (data)
			{
				case NormalGuideVisual normal:
					AddNormalGuideUndoAction(normal.Position);
					break;
				case AngleGuideVisual angle:
					AddAngleGuideUndoAction(new AddRemoveAngleGuideUndoData(angle.Position, angle.Angle));
					break;
				case DistanceGuideVisual distance:
					AddDistanceGuideUndoAction(new AddRemoveDistanceGuideUndoData(distance.Position, distance.Radius));
					break;
			}
		}

		private void RemoveGuideUndoAction(GuideVisual data)
		{
			TryRemoveGuideVisual(data.Position);
		}

		/// <summary>
		/// Tangent guides are AngleGuideVisual instances, so they report as Angle.
		/// </summary>
		private GuideType GetGuideTypeFromGuideVisual(GuideVisual visual)
		{
			return visual switch
			{
				NormalGuideVisual _ => GuideType.Normal,
				AngleGuideVisual _ => GuideType.Angle,
				DistanceGuideVisual _ => GuideType.Distance,
				_ => throw new ArgumentOutOfRangeException(nameof(visual))
			};
		}

		/// <summary>
		/// Returns false and records nothing when no guide is within the hit radius. Otherwise the
		/// removal is recorded with an inverse that recreates the guide.
		/// </summary>
		public bool TryRemoveAt(Point2d position)
		{
			var visual = TryGet(position);
			if (visual == null)
			{
				return false;
			}

			Editor.UndoRedoManager.DualAction(visual, AddGuideUndoAction, RemoveGuideUndoAction, new AddRemoveGuideReport(GetGuideTypeFromGuideVisual(visual), GuideOperation.Remove, visual.Position));

			return true;
		}

		public bool TryRemoveAt(Point point)
		{
			return TryRemoveAt(Editor.Canvas.Viewer.GetCanvasPoint(point.ToVector2()).ToPoint2d());
		}

		/// <summary>
		/// Uses the same screen-distance hit test as TryGet.
		/// </summary>
		public bool ExistsNear(Point2d position)
		{
			return TryGet(position) != null;
		}

		public bool ExistsNear(Point point)
		{
			return TryGet(Editor.Canvas.Viewer.GetCanvasPoint(point.ToVector2()).ToPoint2d()) != null;
		}

		#endregion
	}
}
