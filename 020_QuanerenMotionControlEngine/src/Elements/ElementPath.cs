/*
 * Models a straight path element with a fixed length, an infinite radius and the same unit
 * direction from Start to End at every displacement. Its entry velocity limit uses the tool
 * profile and the consumer's current end velocity, and it may lower that end velocity in place.
 */
using System.Collections.Generic;
using static Quaneren.MotionControl.Engine.Utilities.Utilities;

namespace Quaneren.MotionControl.Engine.Elements
{
    /// <summary>
    /// A straight move from Start to End.
    /// </summary>
    public abstract class ElementPath : Element
    {
        protected ElementPath(Point start, Point end, double length, int toolIndex, int affectedToolIndex, double nextElementAngleChange)
            : base(toolIndex, affectedToolIndex, nextElementAngleChange)
        {
            Start = start;
            End = end;
            Length = length;
        }

        public Point Start { get; }
        public Point End { get; }
        public double Length { get; }

        public override double Radius => double.PositiveInfinity;

        public override double GetLength(ConsumerType type) => Length;

        /// <summary>
        /// If Start equals End, Unit gives the zero vector.
        /// </summary>
        public override Point GetTangentVector(ConsumerType type, double displacement) => (End - Start).Unit();

        protected override double GetMaximumExitVelocity(ToolProfile tool)
            => GetMaximumVelocity(tool, Descriptor, Radius, Length, AccelerationType.Both);

        protected override double GetMaximumEntryVelocity(MotionSettings settings, MotionConsumer consumer, Dictionary<ConsumerType, double> endVelocities)
        {
            double result = GetMaxLinearEntryVelocity(consumer.GetProfile(ToolIndex), Length, Radius, endVelocities[consumer.Type], out double exitVelocity);
            // The end velocities dictionary belongs to the caller and is shared with it; this
            // method can only lower the stored value, never raise it.
            if (exitVelocity < endVelocities[consumer.Type])
            {
                endVelocities[consumer.Type] = exitVelocity;
            }

            return result;
        }
    }
}
