/*
 * Replaces two open curves with a rounded corner: each is trimmed and a circular arc of the chosen
 * radius is inserted between them. The radius is either typed in (one selected entity plus the
 * hovered one) or measured from a hovered curve lying between two selected entities. Hovering
 * drives the work: a change of the closest entity can re-measure the radius and rebuild the
 * preview, and the preview result is cached for the click that commits it. The static geometry
 * helpers choose between a fillet at a shared endpoint and a fillet for entities that do not
 * touch. Tool options are copied from settings on construction and written back in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Resources = Quaneren.Presentation.Pattern.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	/// <summary>
	/// Editing tool for arc fillets. The selection limit counts only selected entities; the hovered
	/// entity is added on top. So custom radius works on 1 selected plus 1 hovered, and measured
	/// radius on 2 selected plus 1 hovered curve to measure.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public sealed class ArcFilletTool : EditingTool
	{
		private const int MaximumSelectionWithCustomRadius = 1;
		private const int MaximumSelectionWithMeasuredRadius = 2;

		#region CoreProperties

		private bool _useCustomRadius;
		private double _radius;
		private double _measuredRadius;

		#endregion

		public ArcFilletTool(IEditor editor)
			: base(editor, "https://docs.example/patternsmith-11/pattern-editor/design-tab/replace-tools/fillet?section=arc-fillet", EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.AllowEntitySelection | EditingToolFlags.DimUnusableEntityTypes, int.MaxValue, SelectionVisibilityFlags.GeometryPointsExceptHandles)
		{
			// Settings must be loaded before the selection limit and the marquee filter below are
			// chosen from UseCustomRadius.
			Settings = GetSettings<ArcFilletToolSettings>(true);

			ProfileManager.AddProfiles(FilletPressedProfiles, FilletPressed);
			ProfileManager.AddProfiles(FilletReleasedProfiles, FilletReleased);

			MaximumSelectionCount = Settings.UseCustomRadius ? MaximumSelectionWithCustomRadius : MaximumSelectionWithMeasuredRadius;
			SelectionFilterFunctionForMarquee = Settings.UseCustomRadius ? null : (Func<IEnumerable<Entity>, IEnumerable<Entity>>)GetEntitiesInPath;

			SelectionAssistant.InstallDefaultSelectionActions(this);
			SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;

			SelectionCenterPoint.IsEnabled = false;

			InstallAction(new CutEntities(editor, false));
			InstallAction(new CopyEntities(editor, false));
			InstallAction(new PasteEntities(editor, false));
			InstallAction(new ClearPseudoClipboard(editor, false));
			InstallAction(new RemoveEntities(editor));
			InstallAction(new BreakAtCorners(editor));
			InstallAction(new FlipEntitiesHorizontal(editor));
			InstallAction(new FlipEntitiesVertical(editor));

			// Working copies of the options. Cleanup writes them back to Settings, so changes made
			// while the tool is active persist.
			_useCustomRadius = Settings.UseCustomRadius;
			_radius = Settings.Radius;
			_isShowingPreview = Settings.IsShowingPreview;
			_isShowingOriginal = Settings.IsShowingOriginal;
			_isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

			// Panel refreshes are suppressed while unusable entities are deselected, then turned
			// back on.
			IsRefreshingPanelContentAllowed = false;
			DeselectUnusableEntityTypes();
			IsRefreshingPanelContentAllowed = true;
		}

		public override void Cleanup()
		{
			SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;

			// Mirror of the constructor: the working fields are saved before base cleanup runs.
			Settings.UseCustomRadius = _useCustomRadius;
			Settings.Radius = _radius;
			Settings.IsShowingPreview = _isShowingPreview;
			Settings.IsShowingOriginal = _isShowingOriginal;
			Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

			base.Cleanup();
		}

		public override string Name => Core.Properties.Resources.ArcFilletTool;
		public override string Description => Core.Properties.Resources.ArcFilletToolDescription;
		public override string ImageName => "ArcFillet";
		public ArcFilletToolSettings Settings { get; }

		public bool UseCustomRadius
		{
			get => _useCustomRadius;
			// Switching mode changes the selection limit and the marquee filter, drops entities
			// the new mode cannot use, and clears the preview. In measured mode, clearing the
			// preview also resets the measured radius to 0.
			set
			{
				Set(() => UseCustomRadius, ref _useCustomRadius, value);

				RaisePropertyChanged(() => Radius);
				RaisePropertyChanged(() => Instruction1Text);
				RaisePropertyChanged(() => Instruction2Text);
				RaisePropertyChanged(() => HasSelectedElements);

				MaximumSelectionCount = value ? MaximumSelectionWithCustomRadius : MaximumSelectionWithMeasuredRadius;
				SelectionFilterFunctionForMarquee = value ? null : (Func<IEnumerable<Entity>, IEnumerable<Entity>>)GetEntitiesInPath;

				DeselectUnusableEntityTypes();
				ClearVisualPreview();
			}
		}

		public double Radius
		{
			// The two modes keep separate radius stores, so a measured value never overwrites the
			// typed one.
			get => _useCustomRadius ? _radius : _measuredRadius;
			set
			{
				if (_useCustomRadius) Set(() => Radius, ref _radius, value);
				else Set(() => Radius, ref _measuredRadius, value);

				// Setting the radius always rebuilds the preview, including the reset to 0 done by
				// ClearVisualPreview.
				RebuildVisualPreview();
			}
		}

		public string Instruction1Text => !_useCustomRadius ? Resources.SelectTwoElements : Resources.SelectOneElement;

		public string Instruction2Text => !_useCustomRadius ? Resources.Instruction2MeasuredArcFilletTool : Resources.Instruction2ArcFilletTool;

		/// <summary>
		/// True only when the selection has exactly the count the mode needs: 2 in measured mode, 1
		/// with a custom radius.
		/// </summary>
		public bool HasSelectedElements => !UseCustomRadius ? GetSelectedEntities<Entity>().Count() == 2 : GetSelectedEntities<Entity>().Count() == 1;

		/// <summary>
		/// A hovered entity counts only once the selection is complete and the hovered entity is
		/// not one of the selected ones.
		/// </summary>
		public bool HasHoveredElement => HasSelectedElements && SelectionAssistant.ClosestEntity != null && !GetSelectedEntities<Entity>().Contains(SelectionAssistant.ClosestEntity);

		public override Visibility IsShowingOriginalVisibility => Visibility.Visible;

		public static bool IsEntityTypeSupportedCore(Entity entity)
		{
			// Accepts only open continuous entities. Circles, ellipses, rectangles and any closed
			// shape are rejected.
			return entity is ContinuousEntity && !(entity is CircleEntity) && !(entity is EllipseEntity) && !(entity is RectangleEntity) && !IsClosedEntity(entity);
		}

		protected override bool IsEntityTypeUsable(Entity entity)
		{
			return IsEntityTypeSupportedCore(entity);
		}

		/// <summary>
		/// Marquee filter used in measured mode. Among the best paths, the first one with at least
		/// 3 members whose second member is not a line gives its first and third entities. For
		/// example, a path line–arc–line yields the two lines around the arc. When no path
		/// qualifies, the input is returned unchanged.
		/// </summary>
		public static IEnumerable<Entity> GetEntitiesInPath(IEnumerable<Entity> entities)
		{
			var realEntities = entities as IList<Entity> ?? entities.ToList();

			var bestPaths = EntityCollection.GetBestPaths(realEntities.OfType<ContinuousEntity>());

			if (bestPaths.Count > 0)
			{
				var filteredPaths = bestPaths.Where(path => path.Count >= 3 && !(path[1].Entity is LineEntity)).ToList();

				if (filteredPaths.Any()) return new[] { filteredPaths[0][0].Entity, filteredPaths[0][2].Entity };
			}

			return realEntities;
		}

		public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
		{
			// Detection only, with the hover range shared with the selector tool. Only usable
			// entity types can become the closest entity.
			return new SelectionAssistantConfiguration
			{
				AssistantMode = SelectionAssistantMode.DetectionOnly,
				EntityDetectionRange = GetSettings<SelectorToolSettings>(true).EntityDetectionRange,
				FilterFunction = IsEntityTypeUsable,
				DetectInteractivePoints = false
			};
		}

		/// <summary>
		/// Drops the cached result, destroys the drawn preview and shows any source entities that
		/// were hidden. In measured mode the radius resets to 0 through the setter.
		/// </summary>
		private void ClearVisualPreview()
		{
			GeneratedEntityCache = null;

			Canvas.RequestChanges(new DestroyVisualPreviewParameter());

			RestoreHiddenEntities(false);

			if (!_useCustomRadius) Radius = 0.0;
		}

		protected override void Viewer_ViewChanged(object sender, EventArgs e)
		{
			base.Viewer_ViewChanged(sender, e);

			SelectionAssistant.Detect();
		}

		protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
		{
			// Leaving the None state with Ctrl held just clears the preview. A return to None,
			// from None or from marquee selection, resets hover detection so the entity under the
			// cursor is found again. After panning, detection simply reruns.
			base.Editor_CurrentStateChanged(sender, e);

			var previousState = e.PreviousState;

			switch (previousState)
			{
				case None _:
				{
					if (((IPatternEditor)Editor).CurrentModifierFlags.HasFlag(ModifierFlags.Ctrl))
					{
						ClearVisualPreview();
						return;
					}

					if (e.CurrentState is None)
					{
						SelectionAssistant.ClearDetectionState();
						SelectionAssistant.Detect();
					}

					break;
				}
				case MarqueeSelecting _:
				{
					if (e.CurrentState is None)
					{
						SelectionAssistant.ClearDetectionState();
						SelectionAssistant.Detect();
					}

					break;
				}
				case States.Pan _: SelectionAssistant.Detect(); break;
			}
		}

		protected override void Editor_SelectedChanged(object sender, EventArgs e)
		{
			base.Editor_SelectedChanged(sender, e);

			RaisePropertyChanged(() => HasSelectedElements);
			RaisePropertyChanged(() => HasHoveredElement);
		}

		public override void Focus()
		{
			// Moves focus to the radius field with a custom radius, otherwise to the mode control.
			if (_useCustomRadius) Focus(ArcFilletToolPanelFocus.Radius);
			else Focus(ArcFilletToolPanelFocus.Mode);
		}

		private IEnumerable<Entity> GetSourceEntities()
		{
			// Source set is the selection plus the hovered entity, unless the hovered entity is
			// already selected. If nothing is hovered, a null entry is appended; CanAccept checks
			// for that.
			var selectedEntities = GetSelectedEntities<Entity>().ToList();

			if (selectedEntities.Contains(SelectionAssistant.ClosestEntity)) return selectedEntities;

			return selectedEntities.Concat(new[] { SelectionAssistant.ClosestEntity });
		}

		private static bool IsEntityMeasurable(Entity entity)
		{
			// Only these types can be flattened by GetPointsForArea.
			return entity is ArcEntity || entity is PolyEntity || entity is SplineEntity || entity is BezierEntity || entity is BezierGroupEntity;
		}

		private void UpdatedRadiusToMeasuredValue()
		{
			// Measuring needs 3 sources: two selected entities plus the hovered curve whose radius
			// is read. A hovered entity that cannot be measured sets the radius to 0, which
			// disables the preview.
			if (_useCustomRadius) return;

			var sourceEntities = GetSourceEntities().ToList();

			if (sourceEntities.Count < 3) return;

			Radius = IsEntityMeasurable(SelectionAssistant.ClosestEntity) ? GetMeasuredRadius(sourceEntities, SelectionAssistant.ClosestEntity) : 0.0;
		}

		/// <summary>
		/// Endpoints closer than 0.011 count as coincident. A degenerate entity, whose own start
		/// and end coincide, never yields a join. A common point is reported when any pair of
		/// endpoints coincides.
		/// </summary>
		public static JoinStyle GetJoinStyle(out Point2d commonPoint, Point2d start1, Point2d end1, Point2d start2, Point2d end2)
		{
			// A degenerate entity is tested first. The shared-point checks run in a fixed order,
			// so when several endpoint pairs coincide, start-to-start wins over the others.
			if (start1.IsWithinCircle(end1, 0.011) || start2.IsWithinCircle(end2, 0.011))
			{
				commonPoint = Point2d.Zero;
				return JoinStyle.None;
			}

			if (start1.IsWithinCircle(start2, 0.011))
			{
				commonPoint = start1;
				return JoinStyle.StartToStart;
			}

			if (start1.IsWithinCircle(end2, 0.011))
			{
				commonPoint = start1;
				return JoinStyle.StartToEnd;
			}

			if (end1.IsWithinCircle(start2, 0.011))
			{
				commonPoint = end1;
				return JoinStyle.EndToStart;
			}

			if (end1.IsWithinCircle(end2, 0.011))
			{
				commonPoint = end1;
				return JoinStyle.EndToEnd;
			}

			commonPoint = Point2d.Zero;
			return JoinStyle.None;
		}

		private static IEnumerable<Point2d> GetPointsForArea(Entity entity)
		{
			switch (entity)
			{
				// An arc contributes only start, middle and end, so its area is a coarse
				// two-triangle fan. Polylines use their vertices, and curves are flattened with a
				// 0.04 tolerance.
				case ArcEntity arc: return new[] { arc.Start, arc.Middle, arc.End };
				case PolyEntity poly: return poly.Geometry;
				case SplineEntity spline: return spline.GetPoly(new PositiveDouble(0.04));
				case BezierGroupEntity bezierGroup: return bezierGroup.GetPoly(new PositiveDouble(0.04));
				case BezierEntity bezier: return bezier.GetPoly(new PositiveDouble(0.04));
				default: throw new ArgumentOutOfRangeException(nameof(entity));
			}
		}

		private static double TriArea(Point2d pt1, Point2d pt2, Point2d pt3)
		{
			// Half the absolute cross product of two edge vectors. For example, (0,0), (1,0),
			// (0,1) gives 0.5.
			var a = pt3 - pt1;
			var b = pt2 - pt1;
			return Math.Abs(a.Cross(b) / 2.0);
		}

		public static double GetRadiusFromArea(IList<Point2d> poly, Point2d corner, double angle)
		{
			// Sums a triangle fan from the corner over the polyline. For a curve running from one
			// tangent line to the other, this is the area enclosed between the corner and the
			// curve.
			var area = 0.0;
			var lastPoint = poly[0];

			for (var i = 1; i < poly.Count; i++)
			{
				var point = poly[i];
				area += TriArea(corner, lastPoint, point);
				lastPoint = point;
			}

			// For a fillet of radius r in a corner of interior angle angle, that enclosed area is
			// r² (tan h − h) with h = (π − angle)/2. The formula is solved here for r. Example: a
			// right angle gives h = π/4 and tan h − h ≈ 0.2146, so an area of 0.2146 gives r = 1.
			var halfAngle = (Math.PI - angle) / 2.0;

			return Math.Sqrt(Math.Abs(area / (Math.Tan(halfAngle) - halfAngle)));
		}

		public static double GetMeasuredRadius(IEnumerable<Entity> entities, Entity entity)
		{
			var point = default(Point2d);

			// Entities are the two selected entities plus the measured curve, so exactly two
			// others must remain.
			var others = entities.Except(new[] { entity }).ToList();

			if (others.Count != 2) return 0.0;

			if (!(others[0] is ContinuousEntity entity1) || !(others[1] is ContinuousEntity entity2)) return 0.0;

			// Returns 0 when an arc's tangent angle at either end is within 0.01 of a start or end
			// direction of either neighbour.
			if (entity is ArcEntity arcEntity && (Math.Abs(arcEntity.Curve.TangentAtStart().Angle - entity1.StartVector.Angle) < 0.01 ||
												  Math.Abs(arcEntity.Curve.TangentAtStart().Angle - entity1.EndVector.Angle) < 0.01 ||
												  Math.Abs(arcEntity.Curve.TangentAtEnd().Angle - entity1.StartVector.Angle) < 0.01 ||
												  Math.Abs(arcEntity.Curve.TangentAtEnd().Angle - entity1.EndVector.Angle) < 0.01 ||
												  Math.Abs(arcEntity.Curve.TangentAtStart().Angle - entity2.StartVector.Angle) < 0.01 ||
												  Math.Abs(arcEntity.Curve.TangentAtStart().Angle - entity2.EndVector.Angle) < 0.01 ||
												  Math.Abs(arcEntity.Curve.TangentAtEnd().Angle - entity2.StartVector.Angle) < 0.01 ||
												  Math.Abs(arcEntity.Curve.TangentAtEnd().Angle - entity2.EndVector.Angle) < 0.01)) return 0.0;

			// Neighbours that already share an endpoint are not measured.
			if (GetJoinStyle(out _, entity1.Start, entity1.End, entity2.Start, entity2.End) != JoinStyle.None) return 0.0;

			// Intersects the two neighbours' start-to-end chords to find the virtual corner.
			// Parallel, collinear or point input gives 0.
			var result = Point2d.Intersection(entity1.Start, entity1.End, entity2.Start, entity2.End, out point, 0.001);

			if (result == IntersectionCode.InputWasPoint || result == IntersectionCode.InputWasCollinear || result == IntersectionCode.InputWasParallel) return 0.0;

			var a = entity1.End - point;
			var b = entity2.Start - point;
			// Corner angle from the vectors corner→entity1.End and corner→entity2.Start. Acos
			// yields NaN for a zero-length vector, in which case an arc falls back to its own
			// radius.
			var angle = Math.Acos(a.Dot(b) / (a.Abs() * b.Abs()));

			if (double.IsNaN(angle)) return entity is ArcEntity arc ? arc.Radius : 0.0;

			var radius = GetRadiusFromArea(GetPointsForArea(entity).ToList(), point, angle);
			var converter = new EntityToArcConverter();

			// When the curve can also be converted to an arc, the smaller of the area-based radius
			// and that arc's radius is returned.
			if (!converter.CanConvert(entity)) return radius;

			if (!(converter.Convert(entity).First() is ArcEntity arc2)) return radius;

			return Math.Min(radius, arc2.Radius);
		}

		private static void PointToPoint(Transform2d transform, Point2d point, out Point2d pointOut)
		{
			// Treats the flattened transform data as a row-vector affine matrix: x' = x·m0 + y·m2
			// + m4 and y' = x·m1 + y·m3 + m5.
			var matrix = transform.Data.Cast<double>().ToArray();

			pointOut = new Point2d(point.X * matrix[0] + point.Y * matrix[2] + matrix[4], point.X * matrix[1] + point.Y * matrix[3] + matrix[5]);
		}

		private static Line2d LineToLine(Transform2d transform, Line2d line)
		{
			PointToPoint(transform, line.A, out var transformedStart);
			PointToPoint(transform, line.B, out var transformedEnd);

			return new Line2d(transformedStart, transformedEnd);
		}

		private static Line2d GetBisectLine(Line2d line1, Line2d line2)
		{
			// The asin of the cross product of unit vectors gives the signed angle between the
			// lines, limited to ±π/2.
			var vector1 = line1.V.Unit();
			var vector2 = line2.V.Unit();

			// magnitude
			var angle = Math.Asin(vector1.Cross(vector2));

			var line = new Line2d(line1.A, line1.B);

			var matrix = new Transform2d();

			// Translate, rotate by half that angle, then translate back, so the rotation pivots on
			// line1's start point.
			matrix.Translate(-line1.A.X, -line1.A.Y);
			matrix.Rotate(angle / 2.0);
			matrix.Translate(line1.A.X, line1.A.Y);

			line = LineToLine(matrix, line);

			return matrix.Transform(line);
		}

		private static Spline2d GetSplineWithStart(Spline2d spline, Point2d point)
		{
			// Only the first control point moves; the rest of the spline and its closed flag are
			// kept.
			var points = spline.ControlPoints.ToArray();
			points[0] = point;
			return new Spline2d(points, spline.IsClosed);
		}

		private static Spline2d GetSplineWithEnd(Spline2d spline, Point2d point)
		{
			var points = spline.ControlPoints.ToArray();
			points[points.Length - 1] = point;
			return new Spline2d(points, spline.IsClosed);
		}

		private static ContinuousEntity WithStart(ContinuousEntity entity, Point2d point)
		{
			// Only lines, polylines and splines are handled, which matches the types
			// IsOtherEntitySupported lets through.
			return entity.As<LineEntity, ContinuousEntity>(e => e.WithStart(point)) ??
				   entity.As<PolyEntity, ContinuousEntity>(e => e.With(geometry: e.Geometry.WithStart(point))) ??
				   entity.As<SplineEntity, ContinuousEntity>(e => e.WithGeometry(GetSplineWithStart(e.Geometry, point)));
		}

		private static ContinuousEntity WithEnd(ContinuousEntity entity, Point2d point)
		{
			return entity.As<LineEntity, ContinuousEntity>(e => e.WithEnd(point)) ??
				   entity.As<PolyEntity, ContinuousEntity>(e => e.With(geometry: e.Geometry.WithEnd(point))) ??
				   entity.As<SplineEntity, ContinuousEntity>(e => e.WithGeometry(GetSplineWithEnd(e.Geometry, point)));
		}

		private static IEnumerable<Point2d> GetPoints(ContinuousEntity entity1, ContinuousEntity entity2)
		{
			// A polyline counts as multi-segment only with more than 2 points. With 2 points it is
			// treated like a plain line using Start and End.
			var poly1 = entity1 as PolyEntity;
			var isPoly1 = poly1 != null && poly1.Geometry.Count > 2;

			var poly2 = entity2 as PolyEntity;
			var isPoly2 = poly2 != null && poly2.Geometry.Count > 2;

			// Yields four points in a fixed order: entity1's start and end, then entity2's.
			if (isPoly1)
			{
				var geometry = poly1.Geometry;

				yield return geometry.StartLine.A;
				yield return geometry.EndLine.B;
			}
			else
			{
				yield return entity1.Start;
				yield return entity1.End;
			}

			if (isPoly2)
			{
				var geometry = poly2.Geometry;

				yield return geometry.StartLine.A;
				yield return geometry.EndLine.B;
			}
			else
			{
				yield return entity2.Start;
				yield return entity2.End;
			}
		}

		private static Point2d GetMatchingPoint(IList<Point2d> points, ContinuousEntity entity)
		{
			// For a polyline, its first and last vertices are tried first. The method throws when
			// neither end of the entity is in the list.
			if (entity is PolyEntity poly)
			{
				var geometry = poly.Geometry;

				if (points.Contains(geometry.StartLine.A)) return geometry.StartLine.A;
				if (points.Contains(geometry.EndLine.B)) return geometry.EndLine.B;
			}

			if (points.Contains(entity.Start)) return entity.Start;
			if (points.Contains(entity.End)) return entity.End;

			throw new InvalidOperationException("No matching points!");
		}

		public static IEnumerable<Entity> FilletJoined(double radius, ContinuousEntity entity1, ContinuousEntity entity2, Point2d commonPoint)
		{
			var entity1AsLine = entity1 as LineEntity;
			var entity2AsLine = entity2 as LineEntity;

			var entity1AsPoly = entity1 as PolyEntity;
			var isPoly1 = entity1AsPoly != null && entity1AsPoly.Geometry.Count > 2;

			var entity2AsPoly = entity2 as PolyEntity;
			var isPoly2 = entity2AsPoly != null && entity2AsPoly.Geometry.Count > 2;

			var entity1AsSpline = entity1 as SplineEntity;
			var entity2AsSpline = entity2 as SplineEntity;

			// Removing every point within 0.001 of the shared corner leaves the free ends.
			// GetMatchingPoint then picks each entity's free end as a direction point for
			// Arc2d.Fillet.
			var allPoints = GetPoints(entity1, entity2).Distinct().ToList();
			var otherPoints = allPoints.ToList();

			foreach (var point in allPoints.Where(p => p.IsWithinCircle(commonPoint, 0.001)))
			{
				otherPoints.Remove(point);
			}

			var point1 = GetMatchingPoint(otherPoints, entity1);
			var point2 = GetMatchingPoint(otherPoints, entity2);

			// The arc runs from entity1's side to entity2's side: its Start replaces entity1's
			// shared end and its End replaces entity2's. If no fillet fits, nothing is produced.
			var result = Arc2d.Fillet(radius, point1, commonPoint, point2);

			if (!result.Success) yield break;

			// Output order is trimmed entity1, then the arc, then trimmed entity2. Any piece
			// shorter than 0.0195 is left out, so a radius that uses up a whole side removes that
			// side.
			if (entity1AsSpline != null)
			{
				var newEntity1 = point1.IsWithinCircle(entity1AsSpline.Start, 0.01)
					? entity1AsSpline.WithGeometry(GetSplineWithEnd(entity1AsSpline.Geometry, result.Geometry.Start))
					: entity1AsSpline.WithGeometry(GetSplineWithStart(entity1AsSpline.Geometry, result.Geometry.Start));

				if (newEntity1.GetArcLength() >= 0.0195) yield return newEntity1;
			}
			else if (isPoly1)
			{
				var geometry = entity1AsPoly.Geometry;

				var newEntity1 = point1.IsWithinCircle(geometry.StartLine.B, 0.01)
					? entity1AsPoly.With(geometry: geometry.WithStart(result.Geometry.Start))
					: entity1AsPoly.With(geometry: geometry.WithEnd(result.Geometry.Start));

				if (newEntity1.GetArcLength() >= 0.0195) yield return newEntity1;
			}
			else if (entity1AsLine != null)
			{
				var newEntity1 = point1.IsWithinCircle(entity1AsLine.A, 0.01)
					? entity1AsLine.WithEnd(result.Geometry.Start)
					: entity1AsLine.WithStart(result.Geometry.Start);

				if (newEntity1.GetArcLength() >= 0.0195) yield return newEntity1;
			}
			else if (entity1AsPoly != null)
			{
				// A two-point polyline is rebuilt as a LineEntity with the polyline's layers, seam
				// and dynamic entities.
				var line = point1.IsWithinCircle(entity1AsPoly.Start, 0.011)
					? new Line2d(entity1AsPoly.Start, result.Geometry.Start)
					: new Line2d(result.Geometry.Start, entity1AsPoly.End);

				if (line.Length >= 0.0195) yield return new LineEntity(entity1AsPoly.Layer, entity1AsPoly.SecondaryLayers, line, entity1AsPoly.Seam, entity1AsPoly.DynamicEntities);
			}

			if (result.Geometry.GetArcLength() >= 0.0195)
			{
				// The arc takes entity1's layers and seam and has no dynamic entities.
				yield return new ArcEntity(entity1.Layer, entity1.SecondaryLayers, result.Geometry, entity1.Seam, new List<DynamicEntity>().AsReadOnly());
			}

			if (entity2AsSpline != null)
			{
				var newEntity2 = point2.IsWithinCircle(entity2AsSpline.End, 0.01)
					? entity2AsSpline.WithGeometry(GetSplineWithStart(entity2AsSpline.Geometry, result.Geometry.End))
					: entity2AsSpline.WithGeometry(GetSplineWithEnd(entity2AsSpline.Geometry, result.Geometry.End));

				if (newEntity2.GetArcLength() >= 0.0195) yield return newEntity2;
			}
			else if (isPoly2)
			{
				var geometry = entity2AsPoly.Geometry;

				var newEntity2 = point2.IsWithinCircle(geometry.EndLine.A, 0.01)
					? entity2AsPoly.With(geometry: geometry.WithEnd(result.Geometry.End))
					: entity2AsPoly.With(geometry: geometry.WithStart(result.Geometry.End));

				if (newEntity2.GetArcLength() >= 0.0195) yield return newEntity2;
			}
			else if (entity2AsLine != null)
			{
				var newEntity2 = point2.IsWithinCircle(entity2AsLine.A, 0.01)
					? entity2AsLine.WithEnd(result.Geometry.End)
					: entity2AsLine.WithStart(result.Geometry.End);

				if (newEntity2.GetArcLength() >= 0.0195) yield return newEntity2;
			}
			else if (entity2AsPoly != null)
			{
				var line = point2.IsWithinCircle(entity2AsPoly.Start, 0.011)
					? new Line2d(entity2AsPoly.Start, result.Geometry.End)
					: new Line2d(result.Geometry.End, entity2AsPoly.End);

				if (line.Length >= 0.0195) yield return new LineEntity(entity2AsPoly.Layer, entity2AsPoly.SecondaryLayers, line, entity2AsPoly.Seam, entity2AsPoly.DynamicEntities);
			}
		}

		/// <summary>
		/// NotOnAorB counts as well: the two infinite lines cross even when neither segment reaches
		/// the crossing point.
		/// </summary>
		private static bool HasIntersection(IntersectionCode code) => code == IntersectionCode.OnA || code == IntersectionCode.OnB || code == IntersectionCode.NotOnAorB || code == IntersectionCode.OnAandB;

		/// <summary>
		/// Fillet for entities that do not share an endpoint. The cursor position picks which end
		/// of entity1 is trimmed, and that end in turn picks the nearer end of entity2. For
		/// multi-segment polylines, only the segment at that end takes part.
		/// </summary>
		public static IEnumerable<Entity> Fillet(Point2d position, double sourceRadius, ContinuousEntity entity1, ContinuousEntity entity2)
		{
			var isPoly1 = entity1 is PolyEntity poly1 && poly1.Points.Count() > 2;
			var isPoly2 = entity2 is PolyEntity poly2 && poly2.Points.Count() > 2;

			var point1 = entity1.Start;

			var reversed1 = false;
			var reversed2 = false;

			Line2d line1;
			Point2d startLine1;

			var poly1Geometry = (entity1 as PolyEntity)?.Geometry;

			// If the cursor is nearer entity1's end, the end is trimmed and startLine1 is the far
			// point of that segment. Otherwise the start is trimmed, and reversed1 records this so
			// WithStart is used later.
			if (position.DistanceTo(entity1.End) < position.DistanceTo(point1))
			{
				line1 = (isPoly1 ? poly1Geometry.EndLine : new Line2d(entity1.Start, entity1.End));
				startLine1 = (isPoly1 ? poly1Geometry.EndLine.A : point1);

				point1 = entity1.End;
			}
			else
			{
				line1 = (isPoly1 ? poly1Geometry.StartLine : new Line2d(entity1.Start, entity1.End));
				startLine1 = (isPoly1 ? poly1Geometry[1] : entity1.End);

				reversed1 = true;
			}

			Line2d line2;
			Point2d startLine2;

			var poly2Geometry = (entity2 as PolyEntity)?.Geometry;

			// Entity2's end nearer to point1 is the one replaced; reversed2 marks a replaced
			// start.
			if (point1.DistanceTo(entity2.End) < point1.DistanceTo(entity2.Start))
			{
				line2 = (isPoly2 ? poly2Geometry.EndLine.Reverse() : new Line2d(entity2.Start, entity2.End));
				startLine2 = (isPoly2 ? poly2Geometry.EndLine.A : entity2.Start);
			}
			else
			{
				line2 = (isPoly2 ? poly2Geometry.StartLine : new Line2d(entity2.Start, entity2.End));
				startLine2 = (isPoly2 ? poly2Geometry.StartLine.B : entity2.End);

				reversed2 = true;
			}

			var intersectionPoint = Point2d.Zero;

			var code = line2.Intersection(line1, out intersectionPoint);

			Point2d center;

			// Segments that cross (even beyond their ends) get a normal fillet built from their
			// far points and the crossing point.
			if (HasIntersection(code))
			{
				line2 = new Line2d(intersectionPoint, line2.B);
				line1 = new Line2d(intersectionPoint, line2.B);

				var perpendicularLine = GetBisectLine(line1, line2);

				center = perpendicularLine.Perpendicular(point1);
			}
			else
			{
				center = line2.Perpendicular(point1).Center(point1);
			}

			Arc2d arc;

			if (HasIntersection(code))
			{
				// With custom radius, in case of a fillet where the two source entities meet in one point, it will always join the two free end points of the two source entities
				// -)              (-
				// 
				// -)===============(-
				var result = Arc2d.Fillet(sourceRadius, startLine1, intersectionPoint, startLine2);

				if (!result.Success) yield break;

				arc = result.Geometry;
			}
			else
			{
				// With custom radius, in case of a fillet where the two source entities are parallel, it will always join the one free end point of the two source entities with the middle point of the other source entity
				// -)                (-)
				var angle = (point1 - center).Angle;

				// Parallel lines get a half circle of the given radius starting at point1's angle
				// around center. If its middle projects onto line1 within 0.2, the sweep is
				// flipped to −π to bend the other way.
				arc = new Arc2d(center, sourceRadius, angle, Math.PI, false);

				if (line1.Perpendicular(arc.Middle).IsBetween(line1.A, line1.B, 0.2)) arc = new Arc2d(center, sourceRadius, angle, -Math.PI, false);
			}

			// Trimmed pieces and the arc below are emitted in the same order as in FilletJoined,
			// with the same 0.0195 length floor.
			var newEntity1 = reversed1 ? WithStart(entity1, arc.Start) : WithEnd(entity1, arc.Start);

			if (newEntity1.GetArcLength() >= 0.0195) yield return newEntity1;

			var arcEntity = new ArcEntity(entity1.Layer, entity1.SecondaryLayers, arc, entity1.Seam, new List<DynamicEntity>().AsReadOnly());

			if (arcEntity.GetArcLength() >= 0.0195) yield return arcEntity;

			var newEntity2 = reversed2 ? WithStart(entity2, arc.End) : WithEnd(entity2, arc.End);

			if (newEntity2.GetArcLength() >= 0.0195) yield return newEntity2;
		}

		/// <summary>
		/// Only lines, polylines and splines can be trimmed by WithStart and WithEnd.
		/// </summary>
		private static bool IsOtherEntitySupported(Entity entity) => entity is LineEntity || entity is PolyEntity || entity is SplineEntity;

		public static IEnumerable<Entity> ReviseArcDirection(IEnumerable<Entity> entities)
		{
			var realEntities = entities as IList<Entity> ?? entities.ToList();

			// A single entity is returned as is. Otherwise the first arc and the first non-arc
			// entity are compared, and Reverse is called on the arc when its start touches the
			// other's start or its end touches the other's end.
			if (realEntities.Count() > 1)
			{
				var arcEntity = realEntities.FirstOrDefault(e => e is ArcEntity) as ContinuousEntity;

				if (arcEntity == null) return realEntities;

				var otherEntity = realEntities.FirstOrDefault(e => !(e is ArcEntity)) as ContinuousEntity;

				if (otherEntity == null) return realEntities;

				if (arcEntity.Start.IsWithinCircle(otherEntity.Start, 0.011) || arcEntity.End.IsWithinCircle(otherEntity.End, 0.011)) arcEntity.Reverse();
			}

			return realEntities;
		}

		private static IEnumerable<Entity> GetFilletEntities(Entity entity, Point2d position, double radius, List<Entity> entities)
		{
			Entity[] otherEntities;

			// With 3 sources that include the hovered entity (measured mode), the hovered curve is
			// left out and the other two are filleted. Otherwise (custom radius) the two sources
			// themselves are filleted.
			if (entities.Count == 3 && entities.Contains(entity))
			{
				otherEntities = entities.Except(new[] { entity }).ToArray();
			}
			else
			{
				otherEntities = entities.ToArray();
			}

			// Both entities must be trimmable; otherwise no result is produced.
			if (!IsOtherEntitySupported(otherEntities[0])) yield break;
			if (!IsOtherEntitySupported(otherEntities[1])) yield break;

			if (otherEntities[0] is ContinuousEntity entityA && otherEntities[1] is ContinuousEntity entityB)
			{
				IEnumerable<Entity> results;

				var result = GetJoinStyle(out var commonPoint, entityA.Start, entityA.End, entityB.Start, entityB.End);

				// A shared endpoint selects FilletJoined; otherwise Fillet uses the cursor
				// position to choose the ends.
				if (result != JoinStyle.None)
				{
					results = ReviseArcDirection(FilletJoined(radius, entityA, entityB, commonPoint));
				}
				else
				{
					results = ReviseArcDirection(Fillet(position, radius, entityA, entityB));
				}

				foreach (var resultEntity in results)
				{
					yield return resultEntity;
				}
			}
		}

		private IEnumerable<Entity> GetFilletEntities()
		{
			var sourceEntities = GetSourceEntities().ToList();

			if (sourceEntities.Count >= 2)
			{
				// A zero or negative radius gives no result, which is the case in measured mode
				// until a measurement succeeds.
				if (Radius <= 0) yield break;

				// Cursor is converted from screen to canvas coordinates, because Fillet compares
				// it with entity endpoints.
				var position = Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2()).ToPoint2d();

				foreach (var resultEntity in GetFilletEntities(SelectionAssistant.ClosestEntity, position, Radius, sourceEntities))
				{
					yield return resultEntity;
				}
			}
		}

		protected override void RebuildVisualPreview()
		{
			if (!IsInitialized) return;

			if (CanAccept())
			{
				// The result is cached so a click commits exactly what the preview showed.
				GeneratedEntityCache = GetFilletEntities().ToReadOnly();

				if (GeneratedEntityCache.Count > 0)
				{
					if (IsShowingPreview)
					{
						// Source entities are hidden only when the original is not to be shown
						// alongside the preview.
						if (!IsShowingOriginal)
						{
							foreach (var sourceEntity in GetSourceEntities())
							{
								var entityVisual = GetEntityVisual(sourceEntity);

								if (entityVisual != null) ChangeEntityVisibility(entityVisual, false);
							}
						}

						Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), GeneratedEntityCache, PreviewBuildOptions));
					}

					return;
				}
			}

			// Reached when accepting is not possible or the fillet yields nothing; restores hidden
			// sources and removes the preview.
			RestoreHiddenEntities(false);

			Canvas.RequestChanges(new DestroyVisualPreviewParameter());
		}

		private void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => HasHoveredElement);

			// While the tool is busy, only the hover property is refreshed.
			if (IsBusy) return;

			if (SelectionAssistant.ClosestEntity == null)
			{
				ClearVisualPreview();

				return;
			}

			// The radius is measured before the rebuild, because in measured mode the preview
			// depends on it.
			UpdatedRadiusToMeasuredValue();

			RebuildVisualPreview();
		}

		private void FilletPressed(ProfileData data)
		{
			if (!CanAccept()) return;

			// A press only arms the fillet; the work happens on release.
			CurrentState = new ButtonPressed(true);
		}

		public IEnumerable<Profile> FilletPressedProfiles
		{
			get { yield return new MouseProfile("FilletPressed", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released); }
		}

		private void FilletClosestEntity()
		{
			// Uses the cached preview when present; otherwise the fillet is computed now.
			var entities = GeneratedEntityCache ?? GetFilletEntities().ToReadOnly();

			if (entities.Count == 0) return;

			var existingEntities = GetSourceEntities().ToReadOnly();

			var report = new ArcFilletToolReport(existingEntities, entities, Radius, UseCustomRadius);

			// Selected and hovered sources are replaced by the result in one step with a report of
			// radius and mode. IsAutomaticallyClosing is passed on as the selection state.
			ReplaceEntities(existingEntities, entities, report, selectionState: IsAutomaticallyClosing);

			AddRelicEntities(existingEntities);
		}

		private void FilletReleased(ProfileData data)
		{
			// A release counts only after a press armed ButtonPressed. Idle must come first,
			// because CanAccept requires the idle state.
			if (!(CurrentState is ButtonPressed)) return;

			Idle();

			if (!CanAccept()) return;

			FilletClosestEntity();
		}

		public IEnumerable<Profile> FilletReleasedProfiles
		{
			get
			{
				// Left button release, with no modifiers or with any of the One, Two or Three
				// modifier key states.
				yield return new MouseProfile("FilletReleased", MouseEvent.MouseUp, MouseButton.Left);
				yield return new ModifierMouseProfile("FilletReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
				yield return new ModifierMouseProfile("FilletReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
				yield return new ModifierMouseProfile("FilletReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
			}
		}

		protected override void Accept(ProfileData data = null)
		{
			if (!CanAccept()) return;

			FilletClosestEntity();
		}

		/// <summary>
		/// Needs idle state, a hovered entity, and at least two source entities once the hovered
		/// one is added.
		/// </summary>
		protected override bool CanAccept() => IsIdle && SelectionAssistant.ClosestEntity != null && GetSourceEntities().Count() > 1;

		protected override IEnumerable<object> GetHelpTextItems()
		{
			// Help lines for the left mouse button, Tab (focus properties) and Esc (activate
			// selector).
			yield return new HelpTextItem("LMB", Resources.ArcFilletToolHelpTextForLmb);
			yield return new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
			yield return new HelpTextItem("Esc", Resources.ActivateSelectorHelpText);
		}
	}
}
