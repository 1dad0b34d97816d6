/*
 * Gives path-less elements zero length, no direction and zero entry and exit velocity limits. A
 * velocity profile request gets an all-zero profile for each supported consumer type present in
 * the settings. It never reports a tangent next element and never combines with one, so motion
 * comes to rest on both sides of it.
 */
using System.Collections.Generic;

namespace Quaneren.MotionControl.Engine.Elements
{
    /// <summary>
    /// An element without a path of its own (command, delay, turn in place): it is entered and
    /// left at rest, so the element before it stops.
    /// </summary>
    public abstract class MetaElement : Element
    {
        /// <summary>
        /// The same index is used as both the tool and the affected tool, and the angle change to
        /// the next element is zero.
        /// </summary>
        protected MetaElement(int affectedToolIndex)
            : base(affectedToolIndex, affectedToolIndex, 0)
        {
        }

        public override bool IsNextElementTangent => false;

        internal override ThetaChange ThetaChangeType => ThetaChange.None;

        public override double Radius => double.PositiveInfinity;

        public override double GetLength(ConsumerType type) => 0;

        public override Point GetTangentVector(ConsumerType type, double displacement) => Point.Zero;

        public override bool CanTangentElementBeCombined(Element element) => false;

        protected override double GetMaximumExitVelocity(ToolProfile tool) => 0;

        protected override double GetMaximumEntryVelocity(MotionSettings settings, MotionConsumer consumer, Dictionary<ConsumerType, double> endVelocities) => 0;

        internal override Dictionary<ConsumerType, VelocityProfile> GetVelocityProfiles(MotionSettings settings, Dictionary<ConsumerType, double> initialVelocities, Dictionary<ConsumerType, double> endVelocities, Dictionary<ConsumerType, double> combinedElementLengths)
        {
            var profiles = new Dictionary<ConsumerType, VelocityProfile>();
            foreach (var type in SupportedTypes)
            {
                // Consumer types missing from the settings get no entry, so the result may hold
                // fewer types than SupportedTypes, or none at all.
                if (settings.GetConsumer(type) != null)
                {
                    profiles.Add(type, new VelocityProfile(0, 0, 0, 0, 0));
                }
            }

            return profiles;
        }
    }
}
