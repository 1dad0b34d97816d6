using System.Collections.Generic;
using System.Linq;

namespace Quaneren.MotionControl.Engine
{
    /// <summary>
    /// This describes the settings of a motion system. Specifically this includes the consumers and their profiles (the
    /// tools). It also includes certain other settings that are PathLord/software specific, and not machine specific.
    /// </summary>
    public class MotionSettings
    {
        /// <summary>
        /// Time of one controller heartbeat in seconds; the pulse player plays one buffer slot per
        /// heartbeat.
        /// </summary>
        public const double ApproximateCycleTime = Constants.HeartBeatTime;

        /// <param name="consumers">All consumers in the motion system</param>
        /// <param name="minimumConstantVelocityFraction">
        /// The fraction of the velocity when a move is going to cool or heat. This sets a upper limit
        /// on the amount the velocity can decrease, so that moves are sufficiently fast.  If cool/heat velocity is allowed
        /// to decrease to 0, a new heating/cooling velocity profile will need to be created as the original is invalid
        /// </param>
        public MotionSettings(IReadOnlyList<MotionConsumer> consumers, double minimumConstantVelocityFraction)
        {
            // Both values are stored as given. The consumer list is not checked for duplicate
            // types.
            Consumers = consumers;
            MinimumConstantVelocityFraction = minimumConstantVelocityFraction;
        }

        /// <summary>
        /// All consumers in the motion system
        /// </summary>
        public IReadOnlyList<MotionConsumer> Consumers { get; }

        /// <summary>
        /// The fraction of the velocity when a move is going to cool or heat. This sets a upper limit
        /// on the amount the velocity can decrease, so that moves are sufficiently fast.  If cool/heat velocity is allowed
        /// to decrease to 0, a new heating/cooling velocity profile will need to be created as the original is invalid
        /// </summary>
        public double MinimumConstantVelocityFraction { get; }

        /// <summary>
        /// Get a consumer for a given type. Since types are now verbose, this returns the first of a collection of
        /// consumers the match conditions
        /// </summary>
        public MotionConsumer GetConsumer(ConsumerType type)
        {
            // When two consumers share a type, the earlier one in the list wins. When none
            // matches, this returns null and callers must handle it.
            return Consumers.FirstOrDefault(c => c.Type == type);
        }
    }
}
