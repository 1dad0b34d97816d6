/*
 * Backs the editable geometry fields of a line's property panel: start and end coordinates, the
 * delta from start to end, the length and the angle. The constructor copies every value from the
 * visual's entity into read-only fields, so the getters report the line as it was when this object
 * was built. Each setter builds the new line in a factory method and passes it to
 * Host.PatternManager.Replace between UndoRedo.Record and UndoRedo.Stop, using a header specific
 * to that edit. Lengths below 0.01 are handled in two ways: endpoint edits reject them with a
 * message, while delta and length edits raise them to a minimum.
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
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

using Resources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Line
{
    [Obfuscation(Exclude = true)]
    public class LineGeometry : Geometry
    {
        #region Constructors

        public LineGeometry(IToolHost host, EntityVisual visual)
            : base(host, visual)
        {
            // The visual must hold a LineEntity, or the cast throws.
            var line = (LineEntity)Visual.Entity;

            // The delta is end minus start, so A = (1,2) and B = (4,6) give a delta of (3,4).
            var deltaX = line.B.X - line.A.X;
            var deltaY = line.B.Y - line.A.Y;

            _startX = line.A.X;
            _startY = line.A.Y;
            _endX = line.B.X;
            _endY = line.B.Y;
            _deltaX = deltaX;
            _deltaY = deltaY;
            _length = line.GetArcLength();
            // Normalized with ConstrainAngle(true), the same call ChangeAngle applies to user
            // input, so a displayed angle and an entered angle share one range.
            _angle = line.Geometry.V.Angle.ConstrainAngle(true);
        }

        #endregion

        #region Start

        private readonly double _startX;
        private readonly double _startY;

        /// <summary>
        /// Replace factory for a start edit. It keeps the current end B and takes the new start
        /// from the PointSource state.
        /// </summary>
        private static Entity MakeEntityWithStart(object state)
        {
            var source = (PointSource)state;

            var line = (LineEntity)source.Visual.Entity;

            return line.WithGeometry(new Line2d(source.Point, line.B));
        }

        /// <summary>
        /// Converts the native 0.01 minimum into the user's length units, so the message states the
        /// limit in the units the user sees.
        /// </summary>
        private void ShowLengthWarning()
        {
            var valueStr = Host.EditingSource.SettingsSource.LengthConverter.FromNative(0.01).ToString(LengthUnitsConverter.GetFormat());

            UniformMessageBox.ShowError(string.Format("A line length less than {0} {1} is not allowed.", valueStr, Host.EditingSource.SettingsSource.LengthUnitsLabel), MessageBoxButton.OK);
        }

        /// <summary>
        /// Checks the proposed line from a to b. When it is shorter than 0.01, this warns the user
        /// and returns true, and the caller abandons the edit.
        /// </summary>
        private bool HasZeroLength(Point2d a, Point2d b)
        {
            if ((b - a).Abs() < 0.01)
            {
                ShowLengthWarning();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The length check runs before Record, so a rejected edit leaves no undo entry. Otherwise
        /// the new start reaches MakeEntityWithStart through a PointSource.
        /// </summary>
        private void ChangeStart(double x, double y)
        {
            var start = new Point2d(x, y);
            var line = (LineEntity)Visual.Entity;

            if (HasZeroLength(start, line.B))
            {
                return;
            }

            var source = new PointSource(Visual, start);

            // Record and Stop bracket the replacement, and Stop's header names this edit in the
            // undo history.
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithStart, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedLineStartUndoHeader);
        }

        /// <summary>
        /// Editing one coordinate keeps the other at its stored value, so setting StartX to 5 on a
        /// start of (1,2) moves the start to (5,2).
        /// </summary>
        private void ChangeStartX(double x)
        {
            ChangeStart(x, _startY);
        }

        public double StartX
        {
            get { return _startX; }
            set { ChangeStartX(value); }
        }

        private void ChangeStartY(double y)
        {
            ChangeStart(_startX, y);
        }

        public double StartY
        {
            get { return _startY; }
            set { ChangeStartY(value); }
        }

        #endregion

        #region End

        private readonly double _endX;
        private readonly double _endY;

        /// <summary>
        /// Counterpart of MakeEntityWithStart: it keeps A and replaces B with the point from the
        /// state.
        /// </summary>
        private static Entity MakeEntityWithEnd(object state)
        {
            var source = (PointSource)state;

            var line = (LineEntity)source.Visual.Entity;

            return line.WithGeometry(new Line2d(line.A, source.Point));
        }

        /// <summary>
        /// Same flow as ChangeStart, but the length check is made against the unchanged start A.
        /// </summary>
        private void ChangeEnd(double x, double y)
        {
            var end = new Point2d(x, y);
            var line = (LineEntity)Visual.Entity;

            if (HasZeroLength(line.A, end))
            {
                return;
            }

            var source = new PointSource(Visual, end);

            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithEnd, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedLineEndUndoHeader);
        }

        private void ChangeEndX(double x)
        {
            ChangeEnd(x, _endY);
        }

        public double EndX
        {
            get { return _endX; }
            set { ChangeEndX(value); }
        }

        private void ChangeEndY(double y)
        {
            ChangeEnd(_endX, y);
        }

        public double EndY
        {
            get { return _endY; }
            set { ChangeEndY(value); }
        }

        #endregion

        #region Delta

        private readonly double _deltaX;
        private readonly double _deltaY;

        /// <summary>
        /// Replace factory for a delta edit: the new end is A plus the delta. A delta shorter than
        /// 0.01 is not rejected. After a warning, it is replaced by a vector 0.01 long in the
        /// line's current direction, so delta (0.001, 0) on a line from (0,0) to (0,3) gives an end
        /// at (0, 0.01).
        /// </summary>
        private Entity MakeEntityWithDelta(object state)
        {
            var source = (PointSource)state;

            var entity = (LineEntity)source.Visual.Entity;
            var delta = source.Point;
            if (delta.Abs() < 0.01)
            {
                ShowLengthWarning();
                delta = (entity.B - entity.A).Unit()*0.01;
            }

            var end = entity.A + delta;

            return entity.WithGeometry(new Line2d(entity.A, end));
        }

        /// <summary>
        /// No length check is made here because MakeEntityWithDelta handles short deltas itself, so
        /// this edit is always recorded for undo.
        /// </summary>
        private void ChangeDelta(double x, double y)
        {
            var delta = new Point2d(x, y);
            var source = new PointSource(Visual, delta);

            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithDelta, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedLineDeltaUndoHeader);
        }

        /// <summary>
        /// The stored DeltaY is kept, so setting DeltaX to 2 on a delta of (3,4) puts the end at A
        /// + (2,4).
        /// </summary>
        private void ChangeDeltaX(double x)
        {
            ChangeDelta(x, _deltaY);
        }

        public double DeltaX
        {
            get { return _deltaX; }
            set { ChangeDeltaX(value); }
        }

        private void ChangeDeltaY(double y)
        {
            ChangeDelta(_deltaX, y);
        }

        public double DeltaY
        {
            get { return _deltaY; }
            set { ChangeDeltaY(value); }
        }
        
        #endregion

        #region Length

        private readonly double _length;

        /// <summary>
        /// Replace factory for a length edit. It keeps start A and the current direction and scales
        /// the vector to the requested length. With V = (3,4) and a length of 10, the scale is 2
        /// and the end becomes A + (6,8).
        /// </summary>
        private Entity MakeEntityWithLength(object state)
        {
            var source = (SimpleValueSource<double>)state;

            var entity = (LineEntity)source.Visual.Entity;
            var value = source.Value;
            // After a warning, any requested length below 0.01 is raised to 0.01.
            if (value < 0.01)
            {
                ShowLengthWarning();
                value = 0.01;
            }
            // The current length is the divisor; a zero-length line has no direction, so it is
            // extended along the x axis.
            var v = entity.Geometry.Length == 0 ? new Point2d(1, 0) : entity.Geometry.V;
            var scale = value/v.Abs();

            return entity.WithGeometry(new Line2d(entity.A, entity.A + v*scale));
        }

        private void ChangeLength(double length)
        {
            var source = new SimpleValueSource<double>(Visual, length);

            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithLength, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedLineLengthUndoHeader);
        }

        public double Length
        {
            get { return _length; }
            // Any value below 0.02, including zero and negative input, becomes 0.02 before the new
            // line is built.
            set { ChangeLength(Math.Max(0.02, value)); }
        }

        #endregion

        #region Angle

        private readonly double _angle;

        /// <summary>
        /// Rotates B about A by the requested angle minus the current direction angle, which keeps
        /// the length and changes only the direction. With a current angle of 0.5 and a requested
        /// angle of 1.5, B turns by 1.0.
        /// </summary>
        private static Entity MakeEntityWithAngle(object state)
        {
            var source = (RotateSource) state;

            var entity = (LineEntity) source.Visual.Entity;

            var angle = source.Angle.ConstrainAngle(true) - entity.Geometry.V.Angle;
            var a = entity.A;
            var b = entity.B.RotateAbout(a, angle);

            return entity.WithGeometry(new Line2d(a, b));
        }

        private void ChangeAngle(double angle)
        {
            // The rotate source carries Point2d.Zero as its center, but MakeEntityWithAngle reads
            // only its angle and rotates about A.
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
