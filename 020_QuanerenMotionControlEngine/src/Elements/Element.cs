using System.Collections.Generic;
using System.Linq;
using Quaneren.MotionControl.Engine.Utilities;
using static Quaneren.MotionControl.Engine.Utilities.Utilities;

namespace Quaneren.MotionControl.Engine.Elements
{
    /// <summary>
    /// One step of a motion path. ToolIndex is the tool whose profile moves the element (-1 is the
    /// free tool); AffectedToolIndex is the tool the element acts on. NextElementAngleChange is the
    /// turn, in revolutions, into the next element; within the tangent tolerance the two elements
    /// run on without stopping.
    /// </summary>
    public abstract class Element
    {
        protected Element(int toolIndex, double nextElementAngleChange)
            : this(toolIndex, toolIndex, nextElementAngleChange)
        {
        }

        protected Element(int toolIndex, int affectedToolIndex, double nextElementAngleChange)
        {
            Id = ElementIdProvider.GetId();
            ToolIndex = toolIndex;
            AffectedToolIndex = affectedToolIndex;
            NextElementAngleChange = nextElementAngleChange;
        }

        public uint Id { get; }
        public int ToolIndex { get; }
        public int AffectedToolIndex { get; }
        public double NextElementAngleChange { get; }

        /// <summary>
        /// Turn of the affected tool that does not follow the path, in revolutions.
        /// </summary>
        public double IndependentThetaChange { get; protected set; }

        public virtual bool IsNextElementTangent => IsWithinTangentTolerance(NextElementAngleChange);

        /// <summary>
        /// Highest velocity, per consumer, at which this element may be entered; filled by
        /// SetMaximumEntryVelocities for the elements of a tangent run.
        /// </summary>
        public Dictionary<ConsumerType, double> MaximumEntryVelocities { get; } = new Dictionary<ConsumerType, double>();

        public virtual MotionDescriptor Descriptor => MotionDescriptor.Linear;
        public abstract ConsumerType[] SupportedTypes { get; }
        internal abstract ThetaChange ThetaChangeType { get; }
        public abstract double Radius { get; }

        public abstract double GetLength(ConsumerType type);
        public abstract Point GetTangentVector(ConsumerType type, double displacement);
        public abstract bool CanTangentElementBeCombined(Element element);

        public virtual bool GeneratesMotion(ConsumerType type) => SupportedTypes.Contains(type);

        protected abstract double GetMaximumExitVelocity(ToolProfile tool);

        /// <summary>
        /// May lower endVelocities[consumer.Type] to what the element can leave with.
        /// </summary>
        protected abstract double GetMaximumEntryVelocity(MotionSettings settings, MotionConsumer consumer, Dictionary<ConsumerType, double> endVelocities);

        public virtual Dictionary<ConsumerType, double> GetMaximumExitVelocity(MotionSettings settings, Dictionary<ConsumerType, double> initialVelocities)
        {
            var result = new Dictionary<ConsumerType, double>();
            foreach (var type in SupportedTypes)
            {
                var consumer = settings.GetConsumer(type);
                if (consumer != null)
                {
                    result[type] = GetMaximumExitVelocity(consumer.GetProfile(ToolIndex));
                }
            }

            return result;
        }

        /// <summary>
        /// endVelocities holds the velocities the element has to end with; a consumer missing
        /// there ends at rest.
        /// </summary>
        internal void SetMaximumEntryVelocities(MotionSettings settings, Dictionary<ConsumerType, double> endVelocities)
        {
            foreach (var type in SupportedTypes)
            {
                var consumer = settings.GetConsumer(type);
                if (consumer == null)
                {
                    continue;
                }

                if (!endVelocities.ContainsKey(type))
                {
                    endVelocities[type] = 0;
                }

                MaximumEntryVelocities[type] = GetMaximumEntryVelocity(settings, consumer, endVelocities);
            }
        }

        internal virtual Dictionary<ConsumerType, VelocityProfile> GetVelocityProfiles(MotionSettings settings, Dictionary<ConsumerType, double> initialVelocities, Dictionary<ConsumerType, double> endVelocities, Dictionary<ConsumerType, double> combinedElementLengths)
        {
            var profiles = new Dictionary<ConsumerType, VelocityProfile>();
            foreach (var type in SupportedTypes)
            {
                var consumer = settings.GetConsumer(type);
                if (consumer == null)
                {
                    continue;
                }

                var tool = consumer.GetProfile(ToolIndex);
                var length = combinedElementLengths[type];
                var acceleration = GetLengthLimitedAcceleration(tool, GetMaxAcceleration(tool, Descriptor, AccelerationType.Acceleration), length);
                var deceleration = GetLengthLimitedAcceleration(tool, GetMaxAcceleration(tool, Descriptor, AccelerationType.Deceleration), length);
                profiles.Add(type, GetVelocityProfile(settings, tool, initialVelocities[type], endVelocities[type], acceleration, deceleration, length));
            }

            return profiles;
        }

        /// <summary>
        /// Trapezoid profile over the length: accelerate from the initial velocity to the highest
        /// velocity the tool allows on this element, hold it, and decelerate to the end velocity.
        /// When the length is too short for that, the peak is lowered; when even that cannot reach
        /// the end velocity, the element accelerates or decelerates all the way and ends at the
        /// velocity it reaches.
        /// </summary>
        protected VelocityProfile GetVelocityProfile(MotionSettings settings, ToolProfile tool, double initialVelocity, double endVelocity, double maxAcceleration, double maxDeceleration, double length)
        {
            if (length <= 0)
            {
                return new VelocityProfile(initialVelocity, initialVelocity, initialVelocity, maxAcceleration, maxDeceleration);
            }

            double target = System.Math.Max(GetMaximumVelocity(tool, Descriptor, Radius, length, AccelerationType.Both), initialVelocity);
            double end = System.Math.Min(endVelocity, target);
            double v0Squared = initialVelocity * initialVelocity;

            double accelerationDistance = maxAcceleration > 0 ? (target * target - v0Squared) / (2 * maxAcceleration) : 0;
            double decelerationDistance = maxDeceleration > 0 ? (target * target - end * end) / (2 * maxDeceleration) : 0;

            if (accelerationDistance + decelerationDistance > length)
            {
                double peakSquared = (2 * maxAcceleration * maxDeceleration * length + maxDeceleration * v0Squared + maxAcceleration * end * end) / (maxAcceleration + maxDeceleration);
                double peak = System.Math.Sqrt(System.Math.Max(peakSquared, 0));
                if (peak < initialVelocity)
                {
                    target = initialVelocity;
                    end = System.Math.Sqrt(System.Math.Max(v0Squared - 2 * maxDeceleration * length, 0));
                    accelerationDistance = 0;
                    decelerationDistance = length;
                }
                else if (peak < end)
                {
                    target = System.Math.Sqrt(v0Squared + 2 * maxAcceleration * length);
                    end = target;
                    accelerationDistance = length;
                    decelerationDistance = 0;
                }
                else
                {
                    target = peak;
                    accelerationDistance = (peakSquared - v0Squared) / (2 * maxAcceleration);
                    decelerationDistance = length - accelerationDistance;
                }
            }

            double constantDistance = System.Math.Max(length - accelerationDistance - decelerationDistance, 0);

            return new VelocityProfile(initialVelocity, target, end, maxAcceleration, maxDeceleration)
            {
                DistanceToAccelerate = accelerationDistance,
                TimeToAccelerate = maxAcceleration > 0 ? (target - initialVelocity) / maxAcceleration : 0,
                DistanceAtTargetVelocity = constantDistance,
                TimeAtTargetVelocity = target > 0 ? constantDistance / target : 0,
                DistanceToDecelerate = decelerationDistance,
                TimeToDecelerate = maxDeceleration > 0 ? (target - end) / maxDeceleration : 0
            };
        }
    }
}
