using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX;
using Vector = System.Windows.Vector;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
	using Point = Quaneren.Core.Geometry.Point2d;
	/// <summary>
	/// Edits the center, start and sweep angles, radius and bulge offset of one arc entity,
	/// replacing the entity through the editor on each real change so the edit can be undone.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class ArcGeometry : ElementGeometry
	{
		//==========================================================================================
		// Fields
		//==========================================================================================

		private const double MinimumLength = 0.0195;

		/// <summary>
		/// Cached copies of the entity's values, so bindings can be refreshed and no-op edits
		/// skipped without touching the entity.
		/// </summary>
		private double _centerX;
		private double _centerY;
		private double _startAngle;
		private double _sweepAngle;
		private double _radius;
		private double _offset;

		//==========================================================================================
		// Constructors
		//==========================================================================================

		public ArcGeometry(IEditor editor, Entity entity) : base(editor)
		{
			// Only an arc entity is accepted; any other entity type, or null, throws here.
			Entity = entity as ArcEntity ?? throw new ArgumentNullException(nameof(entity));
			_centerX = Entity.Center.X;
			_centerY = Entity.Center.Y;
			_startAngle = Entity.StartAngle;
			_sweepAngle = Entity.Geometry.SweepAngle;
			_radius = Entity.Radius;
			// Offset is computed last because it reads the entity's start, end and middle points
			// rather than a cached field.
			_offset = CalculateOffset();
		}

		//==========================================================================================
		// Properties
		//==========================================================================================

		public ArcEntity Entity { get; private set; }

		//==========================================================================================
		// Methods
		//==========================================================================================

		public override void Refresh(Entity entity)
		{
			// The entity is swapped first so that the offset computed on the last line reads the
			// new arc.
			Entity = (ArcEntity) entity;
			Set(() => CenterX, ref _centerX, Entity.Center.X);
			Set(() => CenterY, ref _centerY, Entity.Center.Y);
			Set(() => StartAngle, ref _startAngle, Entity.StartAngle);
			Set(() => SweepAngle, ref _sweepAngle, Entity.SweepAngle);
			Set(() => Radius, ref _radius, Entity.Radius);
			Set(() => Offset, ref _offset, CalculateOffset());
		}

		/// <summary>
		/// Returns a rotated clone, leaving the given entity unchanged; the clone is turned by
		/// -theta about its own centroid, and the centroid itself moves as if rotated about the
		/// bounds center.
		/// </summary>
		private static Entity GetAlignedEntity(Entity entity, RectangularBounds bounds, double theta)
		{
			Transform2d transform = new Transform2d();
			Point centroid = entity.GetBounds().Center;
			Point newCentroid = centroid.RotateAbout(bounds.Center, -theta);
			transform.Translate(-centroid);
			transform.Rotate(-theta);
			transform.Translate(newCentroid);
			Entity transformedEntity = entity.Clone();
			transformedEntity.Transform(transform);
			return transformedEntity;
		}

		/// <summary>
		/// The magnitude is the distance from the chord midpoint to the arc midpoint; the sign
		/// comes from which side of the chord the middle lies on once the chord is rotated level.
		/// </summary>
		private double CalculateOffset()
		{
			Line2d baseLine = new Line2d(Entity.Start, Entity.End);
			Point middleBase = Entity.Start.Center(Entity.End);
			double offset = middleBase.DistanceTo(Entity.Middle);
			RectangularBounds bounds = Entity.GetBounds();
			// An absolute value is never below zero, so theta is always the chord's own angle.
			double theta = Math.Abs(baseLine.V.Angle) < 0
							? Math.PI
							: baseLine.V.Angle;
			ArcEntity transformedEntity = (ArcEntity) GetAlignedEntity(Entity, bounds, theta);
			// After alignment a middle above the start point gives a negative offset, so the sign
			// follows the side of the bulge rather than the winding direction.
			if (transformedEntity.Middle.Y > transformedEntity.Start.Y)
				offset *= -1;
			return offset;
		}

		/// <summary>
		/// A center within tolerance of the current one only re-raises change notifications, so the
		/// bound fields are restored without adding an undo step.
		/// </summary>
		private void ChangeCenter(double x, double y)
		{
			Point newCenter = new Point(x, y);
			// Tolerance is compared in length units; smaller moves are dropped.
			if (newCenter.IsWithinCircle(Entity.Center, LengthUnitsTolerance))
			{
				RaisePropertyChanged(() => CenterX);
				RaisePropertyChanged(() => CenterY);
				return;
			}
			Set(() => CenterX, ref _centerX, x);
			Set(() => CenterY, ref _centerY, y);
			// Radius, start and sweep are kept, so the whole arc is shifted with its center.
			ArcEntity modifiedEntity = Entity.WithGeometry(new Arc2d(newCenter, Entity.Radius, Entity.StartAngle, Entity.SweepAngle, false));
			ArcGeometryReport geometryReport = new ArcGeometryReport(Entity, modifiedEntity);
			Editor.ReplaceEntity(Entity, modifiedEntity, geometryReport);
		}

		/// <summary>
		/// Gets the <see cref="Vector3.X">X</see>-coordinate of the <see cref="ArcEntity.Center">center</see>
		/// of the arc <see cref="Entity"/>.
		/// </summary>
		/// <value>
		/// The <see cref="Vector3.X">X</see>-coordinate of the <see cref="ArcEntity.Center">center</see>
		/// of the arc <see cref="Entity"/>.
		/// </value>
		public double CenterX
		{
			get => _centerX;
			set => ChangeCenter(value, _centerY);
		}

		/// <summary>
		/// Gets the <see cref="Vector3.Y">Y</see>-coordinate of the <see cref="ArcEntity.Center">center</see>
		/// of the arc <see cref="Entity"/>.
		/// </summary>
		/// <value>
		/// The <see cref="Vector3.Y">Y</see>-coordinate of the <see cref="ArcEntity.Center">center</see>
		/// of the arc <see cref="Entity"/>.
		/// </value>
		public double CenterY
		{
			get => _centerY;
			set => ChangeCenter(_centerX, value);
		}

		/// <summary>
		/// The angle is constrained before comparing, so values that constrain to the current angle
		/// do nothing.
		/// </summary>
		private void ChangeStartAngle(double startAngle)
		{
			if (IsEqualAngle(_startAngle, startAngle.ConstrainAngle(true)))
				return;
			Set(() => StartAngle, ref _startAngle, startAngle.ConstrainAngle(true));
			// The arc is rebuilt with the cached start angle, keeping its sign.
			ArcEntity modifiedEntity = Entity.WithGeometry(new Arc2d(Entity.Center, Entity.Radius, _startAngle, Entity.SweepAngle, false));
			ArcGeometryReport geometryReport = new ArcGeometryReport(Entity, modifiedEntity);
			Editor.ReplaceEntity(Entity, modifiedEntity, geometryReport);
		}

		/// <summary>
		/// Gets the angle of the <see cref="ArcEntity.Start">start-point</see> of the
		/// arc <see cref="Entity">entity</see> in the range of <c>[-2pi; 2pi]</c>. The
		/// <see cref="ArcEntity.Start">start-point</see> of the arc <see cref="Entity">entity</see>
		/// is returned as either a positive or negative angle in accordance with the
		/// direction of the arc.
		/// </summary>
		/// <value>
		/// The angle of the <see cref="ArcEntity.Start">start-point</see> of the arc
		/// <see cref="Entity">entity</see> in the range of <c>[-2pi; 2pi]</c>.
		/// </value>
		public double StartAngle
		{
			get => _startAngle;
			set => ChangeStartAngle(value);
		}

		/// <summary>
		/// Sweeps shorter than MinimumLength of arc length are raised to that length with the same
		/// sign; for example at radius 10 the least sweep is 0.00195 radians.
		/// </summary>
		private void ChangeSweepAngle(double sweepAngle)
		{
			if (IsEqualAngle(_sweepAngle, sweepAngle))
				return;
			double min = MinimumLength / Entity.Radius;
			if (Math.Abs(sweepAngle) < min)
				if (sweepAngle < 0)
					sweepAngle = -min;
				else if (sweepAngle > 0)
					sweepAngle = min;
				else
				{
					// When sweep-angle = 0, the arc entity becomes a circle entity - preserve arc direction here to avoid arc entity flips-directly:
					if (Entity.SweepAngle < 0)
						sweepAngle = -min;
					else
						sweepAngle = min;
				}
			Set(() => SweepAngle, ref _sweepAngle, sweepAngle);
			// A sweep of a full turn or more turns the arc into a counter-clockwise circle entity,
			// keeping its layers, seam and dynamic entities.
			Entity modifiedEntity = 
				   _sweepAngle <= -2 * Math.PI || _sweepAngle >= 2 * Math.PI
				? (Entity) new CircleEntity(Entity.Layer, Entity.SecondaryLayers, new Circle2d(Entity.Center, Entity.Radius, CircularDirection.Counterclockwise), Entity.Seam, Entity.DynamicEntities)
				: Entity.With(null, null, new Arc2d(Entity.Center, Entity.Radius, Entity.StartAngle, _sweepAngle, false));
			// The report is built against the old arc even when the replacement is a circle.
			ArcGeometryReport geometryReport = new ArcGeometryReport(Entity, (CurveEntity) modifiedEntity);
			Editor.ReplaceEntity(Entity, modifiedEntity, geometryReport);
		}

		/// <summary>
		/// Gets the sweep-angle between the <see cref="ArcEntity.Start">start-point</see> and
		/// <see cref="ArcEntity.End">end-point</see> of the arc <see cref="Entity"/> in the
		/// range of <c>[-2pi; 2pi]</c>. The sweep-angle of the arc <see cref="Entity">entity</see>
		/// is returned as either a positive or negative angle in accordance with the direction
		/// of the arc.
		/// </summary>
		/// <value>
		/// The sweep-angle of the arc <see cref="Entity">entity</see> in the range of
		/// <c>[-2pi; 2pi]</c>.
		/// </value>
		public double SweepAngle
		{
			get => _sweepAngle;
			set => ChangeSweepAngle(value);
		}

		//==========================================================================================
		// Radius
		//==========================================================================================

		private void ChangeRadius(double radius)
		{
			// The no-op check uses the raw value, but the stored radius is clamped to at least
			// MinimumLength.
			if (IsEqual(_radius, radius))
				return;
			Set(() => Radius, ref _radius, Math.Max(radius, MinimumLength));
			ArcEntity modifiedEntity = Entity.WithGeometry(new Arc2d(Entity.Center, _radius, Entity.StartAngle, Entity.SweepAngle, false));
			ArcGeometryReport geometryReport = new ArcGeometryReport(Entity, modifiedEntity);
			Editor.ReplaceEntity(Entity, modifiedEntity, geometryReport);
		}

		/// <summary>
		/// Gets the radius of the arc <see cref="Entity">entity</see>.
		/// </summary>
		/// <value>
		/// The radius of the arc <see cref="Entity">entity</see>.
		/// </value>
		public double Radius
		{
			get => _radius;
			set => ChangeRadius(value);
		}

		//==========================================================================================
		// Offset
		//==========================================================================================

		private void ChangeOffset(double offset)
		{
			// Offsets under MinimumLength in size keep their sign and are raised to that size; a
			// zero offset takes the sign of the current offset.
			if (IsEqual(_offset, offset))
				return;
			if (Math.Abs(offset) < MinimumLength)
				offset = MinimumLength * (offset != 0 ? Math.Sign(offset) : (_offset < 0 ? -1 : 1));
			Set(() => Offset, ref _offset, offset);

			// Calculate the direction of the arc base-line scaled by the offset
			Point delta2d = new Point(Entity.End - Entity.Start).Unit() * _offset;

			// Calculate vector (delta) from midpoint of arc base-line to arc midpoint
			Point middleBase = Entity.Start.Center(Entity.End);
			// Rotating the scaled chord direction by -90 degrees gives the perpendicular on which
			// the new midpoint lies; for a chord along +X, an offset of 2 moves the middle to (0,
			// -2) from the chord center.
			Point delta = new Point(delta2d.Y, -delta2d.X);
			
			// Calculate arc midpoint by translating from arc base-line midpoint by delta offset
			Point middle = middleBase + delta;

			// Creat a new arc entity from three points:
			ArcEntity modifiedEntity = Entity.WithGeometry(new Arc2d(Entity.Start, middle, Entity.End));
			ArcGeometryReport geometryReport = new ArcGeometryReport(Entity, modifiedEntity);
			Editor.ReplaceEntity(Entity, modifiedEntity, geometryReport);
		}

		/// <summary>
		/// Gets the shortest distance from the line segment joining arc <see cref="Entity"/>'s
		/// <see cref="ArcEntity.Start">start-point</see> and <see cref="ArcEntity.End">end-point</see> to
		/// the arc's <see cref="ArcEntity.Middle">mid-point</see>.
		/// </summary>
		/// <value>
		/// The shortest distance from the line segment joining arc <see cref="Entity"/>'s
		/// <see cref="ArcEntity.Start">start-point</see> and <see cref="ArcEntity.End">end-point</see>
		/// to the arc's <see cref="ArcEntity.Middle">mid-point</see>.
		/// </value>
		public double Offset
		{
			get => _offset;
			set => ChangeOffset(value);
		}
	}
}
