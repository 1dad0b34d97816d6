/*
 * Backs the editable geometry fields of an ellipse, with center, both axes and rotation read once
 * at construction. Each setter wraps its value in a source and opens an undo recording. It then
 * has the pattern manager replace the entity through a static factory that rebuilds the Ellipse2d
 * with one part changed, and closes the recording with an edit-specific header. Direction and
 * every untouched part are copied from the entity as it is when the factory runs.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using System;
using System.Reflection;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Ellipse {
	[Obfuscation(Exclude = true)]
	public class EllipseGeometry : Geometry {
		/// <summary>
		/// These are read-only snapshots taken at construction; they are never refreshed after an
		/// edit.
		/// </summary>
		readonly double _centerX, _centerY;
		readonly double _axisA, _axisB;
		readonly double _rotation;

		public EllipseGeometry(IToolHost host, VisualModel.EntityVisual visual) : base(host, visual) {
			var ellipse = (EllipseEntity)Visual.Entity;

			_centerX = ellipse.Center.X;
			_centerY = ellipse.Center.Y;
			_axisA = ellipse.A;
			_axisB = ellipse.B;
			_rotation = DoubleExtensions.ConstrainAngle(ellipse.Rotation);
		}


		/// <summary>
		/// The as-cast makes this factory return null for an entity that is not an EllipseEntity.
		/// </summary>
		static Entity MakeEntityWithCenter(object state) {
			var pointSource = (PointSource)state;
			var ellipse = pointSource.Visual.Entity as EllipseEntity;

			return ellipse?.WithGeometry(new Ellipse2d(pointSource.Point, ellipse.A, ellipse.B, ellipse.Rotation, ellipse.Direction));
		}

		/// <summary>
		/// This is shared by both center setters, so an X or a Y edit records the same center undo
		/// header.
		/// </summary>
		void ChangeCenter(double x, double y) {
			var point = new Point2d(x, y);

			var source = new PointSource(Visual, point);

			Host.UndoRedo.Record();

			Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithCenter, AddToHost);

			Host.UndoRedo.Stop(Resources.ChangedEllipseCenterUndoHeader);
		}
		void ChangeCenterX(double x) {
			// This pairs the new X with the Y captured at construction.
			ChangeCenter(x, _centerY);
		}
		public double CenterX {
			get => _centerX;
			set => ChangeCenterX(value);
		}

		void ChangeCenterY(double y) {
			ChangeCenter(_centerX, y);
		}
		public double CenterY {
			get => _centerY;
			set => ChangeCenterY(value);
		}

		static Entity MakeEntityWithAxisA(object state) {
			var axisSource = (SimpleValueSource<double>)state;
			// This is a hard cast, so a non-ellipse entity throws InvalidCastException here,
			// unlike in the center factory.
			var ellipse = (EllipseEntity)axisSource.Visual.Entity;

			return ellipse.WithGeometry(new Ellipse2d(ellipse.Center, axisSource.Value, ellipse.B, ellipse.Rotation, ellipse.Direction));
		}

		void ChangeAxisA(double axisA) {
			if(Math.Abs(axisA) < double.Epsilon) return;

			var aSource = new SimpleValueSource<double>(Visual, axisA);

			Host.UndoRedo.Record();

			Host.PatternManager.Replace(Visual.Entity, aSource, MakeEntityWithAxisA, AddToHost);

			Host.UndoRedo.Stop(Resources.ChangedEllipseAAxisUndoHeader);
		}
		public double AxisA {
			get => _axisA;
			// The value is clamped to at least 0.02, so entering 0 or a negative length sets the A
			// axis to 0.02.
			set => ChangeAxisA(Math.Max(0.02, value));
		}

		static Entity MakeEntityWithAxisB(object state) {
			var axisSource = (SimpleValueSource<double>)state;
			var ellipse = (EllipseEntity)axisSource.Visual.Entity;

			return ellipse.WithGeometry(new Ellipse2d(ellipse.Center, ellipse.A, axisSource.Value, ellipse.Rotation, ellipse.Direction));
		}

		void ChangeAxisB(double axisB) {
			if(Math.Abs(axisB) < double.Epsilon) return;

			var bSource = new SimpleValueSource<double>(Visual, axisB);

			Host.UndoRedo.Record();

			Host.PatternManager.Replace(Visual.Entity, bSource, MakeEntityWithAxisB, AddToHost);

			Host.UndoRedo.Stop(Resources.ChangedEllipseBAxisUndoHeader);
		}
		public double AxisB {
			get => _axisB;
			// The same 0.02 floor applies to the B axis.
			set => ChangeAxisB(Math.Max(0.02, value));
		}

		static Entity MakeEntityWithRotation(object state) {
			var rotationSource = (SimpleValueSource<double>)state;
			var ellipse = (EllipseEntity)rotationSource.Visual.Entity;

			// Only rotation is replaced; both axes and the center come from the entity being
			// replaced.
			return ellipse.WithGeometry(new Ellipse2d(ellipse.Center, ellipse.A, ellipse.B, rotationSource.Value, ellipse.Direction));
		}

		void ChangeRotation(double rotation) {
			// The rotation passes through ConstrainAngle before it reaches the factory.
			var rotationSource = new SimpleValueSource<double>(Visual, DoubleExtensions.ConstrainAngle(rotation)); 

			Host.UndoRedo.Record();

			Host.PatternManager.Replace(Visual.Entity, rotationSource, MakeEntityWithRotation, AddToHost);

			Host.UndoRedo.Stop(Resources.ChangedEllipseRotationUndoHeader);
		}
		public double Rotation {
			get => _rotation;
			set => ChangeRotation(value);
		}
	}
}
