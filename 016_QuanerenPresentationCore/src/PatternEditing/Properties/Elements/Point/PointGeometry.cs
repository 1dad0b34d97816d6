/*
 * Backs the editable fields of a point entity's property panel: label, center coordinates, radius
 * and rotation angle. The constructor copies each value from the visual's entity into read-only
 * fields. Each setter wraps the input in a source object and passes it, with a static factory, to
 * Host.PatternManager.Replace between UndoRedo.Record and UndoRedo.Stop, so one edit produces one
 * replacement. Unlike the line edits, no input is rejected: the radius is clamped and the angle is
 * normalized.
 */
#pragma warning disable 1591 // Missing XML comment

using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Point
{
    [Obfuscation(Exclude = true)]
    public class PointGeometry : Geometry
    {
        #region Constructors

        public PointGeometry(IToolHost host, EntityVisual visual)
            : base(host, visual)
        {
            // The visual must hold a PointEntity, or the cast throws.
            var point = (PointEntity)Visual.Entity;

            _label = point.Label;
            _centerX = point.Center.X;
            _centerY = point.Center.Y;
            // The radius is converted explicitly to double once here; the Radius getter returns
            // this copy.
            _radius = (double)point.Radius;
            // Normalized with ConstrainAngle(true), the same call ChangeAngle applies to user
            // input.
            _angle = point.Rotation.ConstrainAngle(true);
        }

        #endregion

        #region Label

        private readonly string _label;

        private static Entity MakeEntityWithLabel(object state)
        {
            var source = (SimpleValueSource<string>)state;

            var entity = (PointEntity)source.Visual.Entity;

            // The new label comes from the SimpleValueSource state, and it is the only named
            // argument passed to With.
            return entity.With(label: source.Value);
        }

        private void ChangeLabel(string label)
        {
            var source = new SimpleValueSource<string>(Visual, label);

            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithLabel, AddToHost);
            Host.UndoRedo.Stop(Resources.PointLabelChangedUndoHeader);
        }

        public string Label
        {
            get { return _label; }
            set { ChangeLabel(value); }
        }

        #endregion

        #region Center

        private readonly double _centerX;

        private static Entity MakeEntityWithCenter(object state)
        {
            var source = (PointSource)state;

            var entity = (PointEntity)source.Visual.Entity;

            return entity.WithCenter(source.Point);
        }

        /// <summary>
        /// Both coordinates are always sent together, and the single-axis setters fill in the other
        /// from the stored value. Setting CenterY to 7 on a center of (3,4) moves the center to
        /// (3,7).
        /// </summary>
        private void ChangeCenter(double x, double y)
        {
            var source = new PointSource(Visual, new Point2d(x, y));

            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithCenter, AddToHost);
            Host.UndoRedo.Stop(Resources.PointCenterChangedUndoHeader);
        }

        private void ChangeCenterX(double x)
        {
            ChangeCenter(x, _centerY);
        }

        public double CenterX
        {
            get { return _centerX; }
            set { ChangeCenterX(value); }
        }

        private readonly double _centerY;

        private void ChangeCenterY(double y)
        {
            ChangeCenter(_centerX, y);
        }

        public double CenterY
        {
            get { return _centerY; }
            set { ChangeCenterY(value); }
        }
        
        #endregion

        #region Radius

        private readonly double _radius;

        private static Entity WithRadius(object state)
        {
            var source = (SimpleValueSource<double>)state;

            var entity = (PointEntity)source.Visual.Entity;

            // The requested radius is wrapped in a NonnegativeDouble, with 1e-05 as the second
            // argument, before it is applied.
            return entity.WithRadius(new NonnegativeDouble(source.Value, 1e-05));
        }

        private void ChangeRadius(double radius)
        {
            var source = new SimpleValueSource<double>(Visual, radius);

            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, WithRadius, AddToHost);
            Host.UndoRedo.Stop(Resources.PointRadiusChangedUndoHeader);
        }

        public double Radius
        {
            get { return _radius; }
            // Values below 0.02, including zero and negative input, become 0.02, so the factory
            // always receives at least 0.02.
            set { ChangeRadius(Math.Max(value, 0.02)); }
        }

        #endregion

        #region Angle

        private readonly double _angle;

        /// <summary>
        /// Applies the angle as given, since ChangeAngle has already normalized it; the rotate
        /// source's Point2d.Zero center is not read here.
        /// </summary>
        private static Entity MakeEntityWithAngle(object state)
        {
            var source = (RotateSource)state;

            var point = (PointEntity) source.Visual.Entity;

            return point.WithRotation(source.Angle);
        }

        private void ChangeAngle(double angle)
        {
            var source = new RotateSource(Visual, Point2d.Zero, angle.ConstrainAngle(true));

            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithAngle, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedLineAngleUndoHeader);
        }

        public double Angle
        {
            get { return _angle; }
            set { ChangeAngle(value); }
        }

        #endregion
    }
}

#pragma warning restore 1591
