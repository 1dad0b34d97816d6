using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Templates.Engine.Exceptions;
using Templates.Engine.Extensions;
using Templates.Engine.Positioners;
using Templates.Engine.Utilities;

namespace Templates.Engine.Controls.Extenders
{
    /// <summary>
    /// Extender class - essentially a wrapper around a positioner with more accessibility to control properties.
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class Extender : TwoPointControl
    {
        /// <summary>
        /// The DataMember names are the serialized keys; renaming them breaks reading stored
        /// templates.
        /// </summary>
        [DataMember(Name = "ControlType")]
        private readonly ControlPositionerType _controlType;

        [DataMember(Name = "OrientationDetermined")]
        private readonly bool _orientationDetermined;
        
        [DataMember(Name = "Direction")]
        private readonly ControlDirection _direction;

        /// <summary>
        /// Not readonly because ApplyPositioner can switch it on after construction.
        /// </summary>
        [DataMember(Name = "InPath")]
        private bool _inPath;

        /// <summary>
        /// Creates a new extender object.
        /// </summary>
        /// <param name="startId">
        /// The start point ID for this control.
        /// </param>
        /// <param name="endId">
        /// The end point ID for this control.
        /// </param>
        /// <param name="controlType">
        /// The control type of this control.
        /// </param>
        /// <param name="direction">
        /// The direction of this control.
        /// </param>
        /// <param name="variableName">
        /// The variable name of this control.
        /// </param>
        /// <param name="value">
        /// The value of this control.
        /// </param>
        /// <param name="offset">
        /// The offset we should use from the farther of two points / end of the extender.
        /// </param>
        /// <param name="orientationDetermined">
        /// Whether the extender has had its orientation determined.
        /// </param>
        public Extender(
            Guid startId,
            Guid endId,
            ControlPositionerType controlType, 
            ControlDirection direction,
            string variableName = "",
            double value = 0,
            double offset = 0,
            bool orientationDetermined = true)
            :
            base(startId, endId, variableName, value, offset)
        {
            // Only Vertical, Horizontal and Distance are accepted; anything else throws before any
            // field is set.
            if (controlType != ControlPositionerType.Vertical
                && controlType != ControlPositionerType.Horizontal
                && controlType != ControlPositionerType.Distance)
            {
                throw new TwoPointControlException("Extender must be either of vertical, horizontal, or distance type.", this);
            }

            if (controlType == ControlPositionerType.Vertical)
            {
                // A vertical extender must point Up or Down, and a horizontal one Left or Right; a
                // distance extender accepts any direction.
                if (direction != ControlDirection.Up && direction != ControlDirection.Down)
                {
                    throw new ArgumentException("Vertical controls must either point up or down.");
                }
            }
            else if (controlType == ControlPositionerType.Horizontal)
            {
                if (direction != ControlDirection.Left && direction != ControlDirection.Right)
                {
                    throw new ArgumentException("Horizontal controls must either point left or right.");
                }
            }

            _direction = direction;
            _controlType = controlType;
            // Only a Distance extender can be undetermined; vertical and horizontal ones are
            // always treated as determined.
            _orientationDetermined = orientationDetermined || (controlType != ControlPositionerType.Distance);
        }

        /// <summary>
        /// Constructor only used for cloning purposes.
        /// </summary>
        private Extender(
            Guid startId,
            Guid endId,
            ControlPositionerType controlType,
            ControlDirection direction,
            string variableName,
            double value,
            double offset,
            bool orientationDetermined,
            bool inPath)
            : this(
                startId,
                endId,
                controlType,
                direction,
                variableName,
                value,
                offset,
                orientationDetermined)
        {
            // The public constructor never sets the in-path flag, so cloning sets it afterwards to
            // carry it over.
            _inPath = inPath;
        }

        /// <summary>
        /// Whether the control is an "in path" control.
        /// </summary>
        public override bool IsPathControl
        {
            get { return _inPath; }
        }

        /// <summary>
        /// The direction the control is pointing.
        /// </summary>
        public override ControlDirection Direction
        {
            get
            {
                return _direction;
            }
        }

        /// <summary>
        /// Whether the orientation of the control has been determined.
        /// </summary>
        public bool IsOrientationDetermined
        {
            get { return _orientationDetermined; }
        }

        /// <summary>
        /// The type of this control, used to create an instance of a <see cref="Positioner"/>
        /// </summary>
        public override ControlPositionerType ControlType
        {
            get
            {
                return _controlType;
            }
        }

        /// <summary>
        /// Extenders only use variables.
        /// </summary>
        public override bool UsesVariable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Whether this extender is an "in path" control that has yet to have its orientation determined.
        /// </summary>
        public bool IsUndeterminedPathExtender
        {
            get
            {
                return _inPath && !_orientationDetermined && _controlType == ControlPositionerType.Distance;
            }
        }

        /// <summary>
        /// Whether we can use a variable for this extender.  
        /// This is false for "in path" extenders.
        /// </summary>
        public override bool CanUseMeasuredLengthVariable
        {
            // In-path extenders cannot use a measured length variable.
            get { return !_inPath; }
        }

        /// <summary>
        /// Makes a copy of this instance with the provided parameters.
        /// </summary>
        /// <param name="variableName">
        /// The variable name.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="startId">
        /// The starting point ID.
        /// </param>
        /// <param name="endId">
        /// The ending point ID.
        /// </param>
        /// <param name="offset">
        /// The (optional) offset provided - this is used in the angle controls.
        /// </param>
        /// <param name="controlType">
        /// The new control type.
        /// </param>
        /// <param name="direction">
        /// The direction of the control.
        /// </param>
        /// <param name="orientationDetermined">
        /// Whether the orientation of the control has been determined.
        /// </param>
        /// <returns>
        /// A copy of this object with the provided changes.
        /// </returns>
        public Extender With(
            string variableName = null,
            double? value = null,
            Guid? startId = null,
            Guid? endId = null,
            double? offset = null,
            ControlPositionerType? controlType = null,
            ControlDirection? direction = null,
            bool? orientationDetermined = null)
        {
            // The clone keeps the current in-path flag, which no argument can change.
            return new Extender(
                startId ?? StartPointId,
                endId ?? EndPointId,
                controlType ?? ControlType,
                direction ?? Direction,
                variableName ?? VariableName,
                value ?? Value,
                offset ?? Offset,
                orientationDetermined ?? IsOrientationDetermined,
                IsPathControl);
        }

        /// <summary>
        /// Makes a copy of this instance with the provided parameters.
        /// </summary>
        /// <param name="variableName">
        /// The new variable name.
        /// </param>
        /// <param name="value">
        /// The new value.
        /// </param>
        /// <param name="startId">
        /// The new starting point ID.
        /// </param>
        /// <param name="endId">
        /// The new end point ID.
        /// </param>
        /// <param name="offset">
        /// The new offset for this control.
        /// </param>
        /// <returns>
        /// A copy of this object with the provided changes.
        /// </returns>
        public override TwoPointControl With(
            string variableName = null,
            double? value = null,
            Guid? startId = null,
            Guid? endId = null,
            double? offset = null)
        {
            // Passes the current type and direction, and the current orientation flag is kept
            // through With.
            return With(variableName, value, startId, endId, offset, ControlType, Direction);
        }

        /// <summary>
        /// Makes a copy of this instance with the provided parameters.
        /// </summary>
        /// <param name="variableName">
        /// The new variable name for this control.
        /// </param>
        /// <param name="value">
        /// The new value for this control.
        /// </param>
        /// <returns>
        /// A copy of this object with the provided changes.
        /// </returns>
        public override Control With(string variableName = null, double? value = null)
        {
            return With(variableName, value, null, null);
        }

        /// <summary>
        /// Provides the points that define the area for this extender (start, end, then start + offset, end + offset.)
        /// </summary>
        /// <returns>
        /// The<see cref="RectangularBounds"/>.
        /// </returns>
        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            var start = pattern.TemplatePoints[StartPointId];
            var end = pattern.TemplatePoints[EndPointId];
            var points = new List<Point2d> { start, end };

            // With no offset the bounds are just the start and end points.
            if (Math.Abs(Offset) < double.Epsilon)
            {
                return CheckBounds(new RectangularBounds(points));
            }

            if (ControlType == ControlPositionerType.Vertical || ControlType == ControlPositionerType.Horizontal)
            {
                //Get the simple two-point points out of the way.
                //Create another two points for the control first.
                Point2d max;
                // Vertical controls pass isVertical as true, horizontal ones as false; the
                // max output is not used.
                var controlPoints = EngineUtilities.GetTwoPointControlPoints(
                    start,
                    end,
                    Offset,
                    ControlType == ControlPositionerType.Vertical,
                    out max);

                return CheckBounds(new RectangularBounds(controlPoints));
            }

            if (ControlType != ControlPositionerType.Distance)
            {
                // Unreachable for extenders built through the constructor, which only allows these
                // three types.
                throw new ArgumentOutOfRangeException();
            }

            var slope = start.Point.SlopeBetween(end);

            // Infinite slope means a vertical segment, so the offset is applied along X at the end
            // point.
            if (double.IsInfinity(slope))
            {
                points.Add(new Point2d(end.X + Offset, end.Y));
            }
            else if (slope > 0 || slope < 0)
            {
                // For a sloped segment, the unit direction scaled by the offset is turned a
                // quarter turn and added to both ends to widen the bounds sideways.
                var difference = new Point2d(end.X - start.X, end.Y - start.Y);
                var offsetVector = difference.Unit() * Offset;
                var perpendicular = offsetVector.Rotate(0, -1);

                points.Add((Point2d)start + perpendicular);
                points.Add((Point2d)end + perpendicular);
            }
            else
            {
                // Zero slope means a horizontal segment, so the offset is applied along Y at the
                // end point.
                points.Add(new Point2d(end.X, end.Y + Offset));
            }

            return CheckBounds(new RectangularBounds(points));
        }

        /// <summary>
        /// Gets a new instance of a non-control positioner, only for use in the creation of a path.
        /// </summary>
        /// <param name="startPointId">
        /// The starting point ID for the positioner.
        /// </param>
        /// <param name="inPath">
        /// Sets whether the positioner is part of the main pattern creation CLI.
        /// </param>
        /// <returns>
        /// A new <see cref="Positioner"/>
        /// </returns>
        internal Positioner ApplyPositioner(Guid startPointId, bool inPath)
        {
            if (inPath)
            {
                // Setting in-path changes this instance; a false argument never clears an earlier
                // true.
                _inPath = true;
            }

            // The flag is already set before this check, so a rejected non-distance call still
            // leaves the extender marked as in path.
            if (inPath && ControlType != ControlPositionerType.Distance)
            {
                throw new ArgumentException("Only Distance Extenders can be path extenders and apply path positioners.");
            }

            return new Positioner(startPointId, VariableName, Value, _controlType, _direction, inPath, _orientationDetermined);
        }
    }
}
