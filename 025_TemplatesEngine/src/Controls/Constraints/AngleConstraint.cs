using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Templates.Engine.Utilities;

namespace Templates.Engine.Controls.Constraints
{
    /// <summary>
    /// AngleControl class - represents a radial iterator around a point.
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class AngleConstraint : TwoPointControl
    {
        /// <summary>
        /// Metadata field holding the ID of the "horizontal origin," from which we calculate angle direction.
        /// </summary>
        [DataMember(Name = "AdjacentPoint1")]
        private readonly Guid _adjacentPoint1;

        /// <summary>
        /// Metadata field holding the ID of the "horizontal destination," from which we calculate angle direction.
        /// </summary>
        [DataMember(Name = "AdjacentPoint2")]
        private readonly Guid _adjacentPoint2;

        /// <summary>
        /// The only constructor for the AngleControl class, which takes metadata values.
        /// </summary>
        /// <param name="pointId">
        /// The point ID to use as the center of measurement, where this angle originates from.
        /// </param>
        /// <param name="adjacentPointId1">
        /// The point ID to use as the "horizontal origin," from which angle direction is usually calculated.
        /// </param>
        /// <param name="adjacentPointId2">
        /// The point ID to use as the "horizontal destination," from which angle direction is usually calculated.
        /// </param>
        /// <param name="variableName">
        /// The variable name for this control.
        /// </param>
        /// <param name="value">
        /// The value to use until the variable can be measured.
        /// </param>
        /// <param name="offset">
        /// The offset used for the bounds of this control.
        /// </param>
        public AngleConstraint(Guid pointId, Guid adjacentPointId1, Guid adjacentPointId2, string variableName = "", double value = 0, double offset = 0)
            : base(pointId, pointId, variableName, value, offset)
        {
            // The two adjacent points must differ; the centre point may equal either of them.
            if (adjacentPointId1 == adjacentPointId2)
            {
                throw new ArgumentException("Angle controls must be in between two separate points.");
            }

            _adjacentPoint1 = adjacentPointId1;
            _adjacentPoint2 = adjacentPointId2;
        }

        /// <summary>
        /// Creates a copy of the angle control with the original's values, except where defined.
        /// </summary>
        /// <param name="variableName">
        /// The variable name to be used in this copy.
        /// </param>
        /// <param name="value">
        /// The value to be used in this copy.
        /// </param>
        /// <param name="startId">
        /// The point ID to be used as the center in this copy.
        /// </param>
        /// <param name="endId">
        /// Irrelevant.
        /// </param>
        /// <param name="offset">
        /// The offset to be used in this copy.
        /// </param>
        /// <returns>
        /// An AngleControl.
        /// </returns>
        public override TwoPointControl With(string variableName = null, double? value = null, Guid? startId = null, Guid? endId = null, double? offset = null)
        {
            // The end id argument is ignored because the centre is always used as both ends.
            return new AngleConstraint(startId ?? StartPointId, AdjacentPoint1, AdjacentPoint2, variableName ?? VariableName, value ?? Value, offset ?? Offset);
        }

        /// <summary>
        /// Creates a copy of the angle control
        /// </summary>
        public TwoPointControl With(string variableName = null, double? value = null, double? offset = null, Guid? startId = null, Guid? endId = null, Guid? adjacentPointId1 = null, Guid? adjacentPointId2 = null)
        {
            return new AngleConstraint(startId ?? StartPointId, adjacentPointId1 ?? AdjacentPoint1, adjacentPointId2 ?? AdjacentPoint2, variableName ?? VariableName, value ?? Value, offset ?? Offset);
        }

        /// <summary>
        /// Returns a copy of the object with changed parameters.
        /// </summary>
        /// <param name="variableName">
        /// The new variable name.
        /// </param>
        /// <param name="value">
        /// The new value.
        /// </param>
        /// <returns>
        /// A copied <see cref="Control"/>.
        /// </returns>
        public override Control With(string variableName = null, double? value = null)
        {
            // Keeps the centre, the adjacent points and the offset unchanged.
            return With(variableName, value, null, null, null, null, null);
        }

        /// <summary>
        /// Angle controls always need to give the same bounds as when they were created.
        /// </summary>
        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            var origin = pattern.TemplatePoints[StartPointId];
            // The bounds are a square of half-side Offset around the centre point; a zero offset
            // gives a single point.
            return new RectangularBounds(new Point2d(origin.X + this.Offset, origin.Y + this.Offset), new Point2d(origin.X - this.Offset, origin.Y - this.Offset));
        }

        /// <summary>
        /// Angle controls always use variable names.
        /// </summary>
        public override bool UsesVariable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Angle controls are always part of the path.
        /// </summary>
        public override bool IsPathControl
        {
            get
            {
                // Always reported as a path control, unlike an extender, which only becomes one
                // through ApplyPositioner.
                return true;
            }
        }

        /// <summary>
        /// Angle controls are always undetermined in their directions until we can take measurements.
        /// </summary>
        public override ControlDirection Direction
        {
            get
            {
                return ControlDirection.Undetermined;
            }
        }

        /// <summary>
        /// Gets the end point of the angle measurement
        /// </summary>
        public Guid EndPointId
        {
            get
            {
                // Always the centre point, matching how the constructor passes it as both start
                // and end.
                return StartPointId;
            }
        }

        /// <summary>
        /// Angle controls are always using angle control positioners, naturally.
        /// </summary>
        public override ControlPositionerType ControlType
        {
            get
            {
                return ControlPositionerType.Angle;
            }
        }

        /// <summary>
        /// The first "horizontal origin point" to take measurements along.
        /// </summary>
        public Guid AdjacentPoint1
        {
            get
            {
                return _adjacentPoint1;
            }
        }

        /// <summary>
        /// The second "horizontal destination point" to take measurements along.
        /// </summary>
        public Guid AdjacentPoint2
        {
            get
            {
                return _adjacentPoint2;
            }
        }
    }
}
