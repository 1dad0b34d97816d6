/*
 * Delay is a meta element that moves nothing and holds for TimeDelay seconds. Its velocity
 * profiles come from the inherited computation, with the hold time then set to the delay.
 */
using System.Collections.Generic;

namespace Quaneren.MotionControl.Engine.Elements
{
    /// <summary>
    /// A wait of TimeDelay seconds at rest.
    /// </summary>
    public sealed class Delay : MetaElement
    {
        private readonly ConsumerType[] _supportedTypes;

        /// <summary>
        /// Wraps the single type in a one-element array.
        /// </summary>
        public Delay(double timeDelay, ConsumerType supportedType, int affectedToolIndex)
            : this(timeDelay, new[] { supportedType }, affectedToolIndex)
        {
        }

        public Delay(double timeDelay, ConsumerType[] supportedTypes, int affectedToolIndex)
            : base(affectedToolIndex)
        {
            TimeDelay = timeDelay;
            _supportedTypes = supportedTypes;
        }

        public double TimeDelay { get; }

        public override ConsumerType[] SupportedTypes => _supportedTypes;

        public override bool GeneratesMotion(ConsumerType type) => false;

        internal override Dictionary<ConsumerType, VelocityProfile> GetVelocityProfiles(MotionSettings settings, Dictionary<ConsumerType, double> initialVelocities, Dictionary<ConsumerType, double> endVelocities, Dictionary<ConsumerType, double> combinedElementLengths)
        {
            var profiles = base.GetVelocityProfiles(settings, initialVelocities, endVelocities, combinedElementLengths);
            foreach (var profile in profiles.Values)
            {
                // The delay replaces whatever hold time the base gave and leaves the other fields
                // alone; with TimeDelay 0.5, every profile holds for 0.5 s.
                profile.TimeAtTargetVelocity = TimeDelay;
            }

            return profiles;
        }
    }
}
