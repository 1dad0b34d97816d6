using System.Collections.Generic;

namespace Quaneren.MotionControl.Engine.PulseGeneration
{
    public class PathPulseCollection
    {
        /// <param name="type">The type of consumer that this pulse collection is describing</param>
        /// <param name="element">The element that contains the parameterizated velocity profiles for each <see cref="ConsumerType"/></param>
        public PathPulseCollection(ConsumerType type, ElementResult element)
        {
            Type = type;
            Element = element;
        }

        /// <summary>
        /// Starts empty and is filled by the caller. The list can be changed but not replaced.
        /// </summary>
        public List<PathPulse> Pulses { get; } = new List<PathPulse>();

        /// <summary>
        /// The type of consumer that this pulse collection is describing
        /// </summary>
        public ConsumerType Type { get; }

        /// <summary>
        /// The element that contains the parameterizated velocity profiles for each <see cref="ConsumerType"/>
        /// </summary>
        public ElementResult Element { get; }
    }
}
