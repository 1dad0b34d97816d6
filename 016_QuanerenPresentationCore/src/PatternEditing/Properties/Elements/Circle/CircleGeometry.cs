/*
 * Backs the editable geometry fields of a circle, reading every value once from the entity when
 * the instance is built. Each setter wraps its value in a source and opens an undo recording. It
 * then passes the current entity, the source and a static factory to the pattern manager's
 * Replace, and closes the recording with its own header. The factories also accept an ArcEntity,
 * so a center, radius or sweep edit keeps an arc an arc. A sweep edit can also turn a circle into
 * an arc and an arc into a circle.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using System;
using System.Reflection;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Circle {
	[Obfuscation(Exclude = true)]
	public class CircleGeometry : Geometry {
		/// <summary>
		/// These are read-only snapshots, so setters never change them. A getter keeps the old
		/// value until a new CircleGeometry is built.
		/// </summary>
		readonly double _centerX, _centerY, _sweepAngle;
		readonly double _radius;

		public CircleGeometry(IToolHost host, VisualModel.EntityVisual visual) : base(host, visual) {
			var circle = (CircleEntity)Visual.Entity;

			_centerX = circle.Center.X;
			_centerY = circle.Center.Y;
			_sweepAngle = DoubleExtensions.ConstrainAngle(circle.Geometry.Sweep);
			_radius = circle.Radius;
		}


		/// <summary>
		/// Replace calls this with the PointSource as its state. It moves only the center, keeping
		/// radius, angles and direction, and returns null when the entity is neither an arc nor a
		/// circle.
		/// </summary>
		static Entity MakeEntityWithCenter(object state) {
			var pointSource = (PointSource)state;

			if(pointSource.Visual.Entity is ArcEntity arc) return arc.WithGeometry(new Arc2d(pointSource.Point, arc.Radius, arc.StartAngle, arc.SweepAngle, ignoreConstraints: false));

			var circle = pointSource.Visual.Entity as CircleEntity;

			return circle?.WithGeometry(new Circle2d(pointSource.Point, circle.Radius, circle.Direction));
		}

		void ChangeCenterX(double centerX) {
			// Only X changes; Y is the value captured at construction.
			var point = new Point2d(centerX, _centerY);
			var source = new PointSource(Visual, point);

			// Replace runs between Record and Stop, so the edit falls under one undo entry with
			// the arc-or-circle header.
			Host.UndoRedo.Record();

			Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithCenter, AddToHost);

			Host.UndoRedo.Stop(Resources.ChangedArcOrCircleUndoHeader);
		}
		public double CenterX {
			get => _centerX;
			set => ChangeCenterX(value);
		}

		void ChangeCenterY(double centerY) {
			var point = new Point2d(_centerX, centerY);
			var source = new PointSource(Visual, point);

			Host.UndoRedo.Record();

			Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithCenter, AddToHost);

			Host.UndoRedo.Stop(Resources.ChangedArcOrCircleUndoHeader);
		}
		public double CenterY {
			get => _centerY;
			set => ChangeCenterY(value);
		}

		/// <summary>
		/// For an arc, a sweep within double.Epsilon of zero, or of a full turn or more either way,
		/// yields a clockwise CircleEntity with the arc's center, radius and layers. For a circle,
		/// a nonzero sweep strictly inside (-2π, 2π) yields an ArcEntity starting at angle 0. Any
		/// other circle sweep returns a clone. For example, a circle given π becomes a half arc
		/// from 0 to π.
		/// </summary>
		static Entity MakeEntityWithSweepAngle(object state) {
			var sweepSource = (SimpleValueSource<double>)state;

			if(sweepSource.Visual.Entity is ArcEntity arc) {
				if (Math.Abs(sweepSource.Value)  <= double.Epsilon || sweepSource.Value >= 2 * Math.PI || sweepSource.Value <= -2 * Math.PI)
					return new CircleEntity(arc.Layer, arc.SecondaryLayers, new Circle2d(arc.Center, arc.Radius,CircularDirection.Clockwise), arc.Seam, arc.DynamicEntities, null, -1, null, null, false);

				return arc.WithGeometry(new Arc2d(arc.Center, arc.Radius, arc.StartAngle, sweepSource.Value, ignoreConstraints: false));
			}

			var circle = sweepSource.Visual.Entity as CircleEntity;

			if(circle == null) return null;

			if (sweepSource.Value > -2 * Math.PI && sweepSource.Value < 2 * Math.PI && Math.Abs(sweepSource.Value) > double.Epsilon)
				return new ArcEntity(circle.Layer, circle.SecondaryLayers, new Arc2d(circle.Center, circle.Radius, 0, sweepSource.Value, ignoreConstraints: false), circle.Seam, circle.DynamicEntities, null, -1, null, null, false);

			return circle.Clone();
		}

		void ChangeSweepAngle(double sweepAngle) {
			// The sweep goes through ConstrainAngle before the factory tests it against zero and
			// ±2π.
			var sweepSource = new SimpleValueSource<double>(Visual, DoubleExtensions.ConstrainAngle(sweepAngle));

			Host.UndoRedo.Record();

			Host.PatternManager.Replace(Visual.Entity, sweepSource, MakeEntityWithSweepAngle, AddToHost);

			Host.UndoRedo.Stop(Resources.ChangedArcCircleSweepUndoHeader);
		}
		public double SweepAngle {
			get => _sweepAngle;
			set => ChangeSweepAngle(value);
		}

		static Entity MakeEntityWithRadius(object state) {
			var radiusSource = (SimpleValueSource<double>)state;

			if (radiusSource.Visual.Entity is ArcEntity arc) return arc.WithGeometry(new Arc2d(arc.Center, radiusSource.Value, arc.StartAngle, arc.SweepAngle, ignoreConstraints: false));

			var circle = radiusSource.Visual.Entity as CircleEntity;

			return circle?.WithGeometry(new Circle2d(circle.Center, radiusSource.Value, circle.Direction));
		}

		void ChangeRadius(double radius) {
			if (radius <= 0) UniformMessageBox.ShowError(Resources.InvalidRadius, System.Windows.MessageBoxButton.OK);

			var radiusSource = new SimpleValueSource<double>(Visual, radius);

			Host.UndoRedo.Record();

			Host.PatternManager.Replace(Visual.Entity, radiusSource, MakeEntityWithRadius, AddToHost);

			Host.UndoRedo.Stop(Resources.ChangedArcCircleRadiusUndoHeader);
		}
		public double Radius {
			get => _radius;
			// The value is clamped before ChangeRadius, so entering 0 or -5 stores a radius of
			// 0.02.
			set => ChangeRadius(Math.Max(0.02, value));
		}

		public double Diameter {
			get => _radius * 2;
			// The value is halved and then clamped, so a diameter of 10 sets the radius to 5. A
			// diameter of 0.01 sets the radius to 0.02, which then reads back as a diameter of
			// 0.04.
			set => ChangeRadius(Math.Max(0.02, value/2));
		}
	}
}
