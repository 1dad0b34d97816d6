/*
 * Models an in-place rotation of one gantry tool. The element covers no linear distance and has a
 * zero tangent. It forces zero entry and exit velocity and builds a single gantry velocity profile
 * over the magnitude of the angle change. Because it also refuses tangent combination, the
 * elements on either side of it must come to rest around the turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.MotionControl.Engine.Utilities;

namespace Quaneren.MotionControl.Engine.Elements
{
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public sealed class StopAndTurn : MetaElement
    {
        public StopAndTurn(double angleChange, int affectedToolIndex)
            : base(affectedToolIndex)
        {
            // The sign of the angle is kept here, but the profile uses its absolute value, so a
            // change of -90 or 90 gives the same timing.
            IndependentThetaChange = angleChange;
        }

        public override ConsumerType[] SupportedTypes
        {
            get { return new[] {ConsumerType.Gantry}; }
        }

        internal override ThetaChange ThetaChangeType
        {
            get { return ThetaChange.None; }
        }

        public override MotionDescriptor Descriptor
        {
            get { return MotionDescriptor.Theta; }
        }

        public override double GetLength(ConsumerType type)
        {
            // Zero for every consumer type, so the turn adds no path distance.
            return 0;
        }

        public override double Radius
        {
            get { return double.PositiveInfinity; }
        }

        internal override Dictionary<ConsumerType, VelocityProfile> GetVelocityProfiles(MotionSettings settings, Dictionary<ConsumerType, double> initialVelocities, Dictionary<ConsumerType, double> endVelocities, Dictionary<ConsumerType, double> combinedElementLengths)
        {
            var tool = settings.GetConsumer(ConsumerType.Gantry).GetProfile(ToolIndex);
            var rtn = new Dictionary<ConsumerType, VelocityProfile>();
            double maxAcc = Utilities.Utilities.GetMaxAcceleration(tool, Descriptor, Utilities.Utilities.AccelerationType.Acceleration);
            double maxDec = Utilities.Utilities.GetMaxAcceleration(tool, Descriptor, Utilities.Utilities.AccelerationType.Deceleration);
            // The profile starts and ends at zero velocity and uses this tool's theta acceleration
            // and deceleration limits over |angle|. For example, an angleChange of -1.5 gives a
            // profile over 1.5. The velocities and combined lengths passed in are ignored.
            rtn.Add(ConsumerType.Gantry, GetVelocityProfile(settings, tool, 0, 0, maxAcc, maxDec, Math.Abs(IndependentThetaChange)));
            return rtn;
        }

        protected override double GetMaximumExitVelocity(ToolProfile tool)
        {
            return 0.0;
        }

        public override Dictionary<ConsumerType, double> GetMaximumExitVelocity(MotionSettings settings, Dictionary<ConsumerType, double> initialVelocities)
        {
            // Yields one entry per supported type, which here is only Gantry mapped to 0.0.
            return SupportedTypes.ToDictionary(t => t, t => 0.0);
        }

        protected override double GetMaximumEntryVelocity(MotionSettings settings, MotionConsumer consumer, Dictionary<ConsumerType, double> endVelocities)
        {
            return 0.0;
        }

        public override Point GetTangentVector(ConsumerType type, double displacement)
        {
            return Point.Zero;
        }

        public override bool CanTangentElementBeCombined(Element element)
        {
            // Returning false keeps this turn from being merged with any neighbouring element.
            return false;
        }
    }
}
