using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Templates.Engine.Exceptions;
using Templates.Engine.Positioners;
using Templates.Engine.Utilities;

namespace Templates.Engine.Controls.Constraints
{
    /// <summary>
    /// Constrains two points in only the vertical plane or the horizontal plane.
    /// Set the <see cref="Offset"/> value to constrain at some distance offset.
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class DirectionalConstraint : TwoPointControl
    {
        /// <summary>
        /// Persisted under the name "ControlType"; the value is only ever Vertical or Horizontal,
        /// as the constructor enforces.
        /// </summary>
        [DataMember(Name = "ControlType")]
        private readonly ControlPositionerType _controlType;

        public DirectionalConstraint(Guid startId, Guid endId, ControlPositionerType controlType, string variableName = "",
            double value = 0, double offset = 0)
            : base(startId, endId, variableName, value, offset)
        {
            // Only vertical and horizontal alignment are meaningful for a two-point directional
            // constraint; any other positioner type is rejected before the field is set.
            if (controlType != ControlPositionerType.Vertical && controlType != ControlPositionerType.Horizontal)
                throw new TwoPointControlException(
                    "Directional Constraints must be either of vertical or horizontal type.", this);

            _controlType = controlType;
        }

        /// <summary>
        /// The control type
        /// </summary>
        [Browsable(false)]
        public override ControlPositionerType ControlType => _controlType;

        /// <summary>
        /// Horizontal constraints measure to the right and vertical ones upward, so the marker
        /// direction follows the control type with no third case.
        /// </summary>
        [Browsable(false)]
        public override ControlDirection Direction => _controlType == ControlPositionerType.Horizontal
            ? ControlDirection.Right
            : ControlDirection.Up;

        /// <summary>
        /// <see cref="DirectionalConstraint"/>s do not use optimizable variables, so this always yields false.
        /// </summary>
        [Browsable(false)]
        public override bool UsesVariable => false;

        /// <summary>
        /// <see cref="DirectionalConstraint"/>s are never path controls, so this value always yields false
        /// </summary>
        [Browsable(false)]
        public override bool IsPathControl => false;

        /// <inheritdoc/>
        public override TwoPointControl With(string variableName = null, double? value = null, Guid? startId = null,
            Guid? endId = null,
            double? offset = null) =>
            new DirectionalConstraint(startId ?? StartPointId,
                endId ?? EndPointId,
                ControlType,
                variableName ?? VariableName,
                value ?? Value,
                offset ?? Offset);

        /// <inheritdoc/>
        public override Control With(string variableName = null, double? value = null) =>
            With(variableName, value, null, null, null);

        /// <inheritdoc/>
        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            var start = pattern.TemplatePoints[StartPointId];
            var end = pattern.TemplatePoints[EndPointId];
            // A zero offset means the constraint lies directly between the two points, so their
            // own box is the bounds.
            if (Math.Abs(Offset) < double.Epsilon)
                return CheckBounds(new RectangularBounds(start, end));

            // With a nonzero offset the constraint geometry is displaced from the points, so the
            // bounds are taken from the offset geometry instead.
            var geo = EngineUtilities.GetTwoPointControlPoints(start, end, Offset,
                ControlType == ControlPositionerType.Horizontal, out _);
            return CheckBounds(new RectangularBounds(geo));
        }

        /// <summary>
        /// Creates a dimensional control marker set that is associated with the control.
        /// </summary>
        internal Positioner ApplyPositioner(Guid startPointId) =>
            new Positioner(startPointId,
                string.Empty,
                0,
                _controlType,
                Direction,
                isPathPositioner: false,
                isOrientationDetermined: true);
    }
}
