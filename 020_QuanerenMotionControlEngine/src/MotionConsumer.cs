using System.Collections.Generic;
using Quaneren.MotionControl.Engine.Elements;

namespace Quaneren.MotionControl.Engine
{
    /// <summary>
    /// Holds one consumer's own profile and its tools. Index -1 selects a built-in free tool that
    /// uses the consumer profile; any other index goes straight to the tool list with no range
    /// check.
    /// </summary>
    public class MotionConsumer
    {
        /// <summary>
        /// This is the consumer's tools. Note that a free tool is built in (where the instance type is "Free")
        /// </summary>
        private readonly IReadOnlyList<ToolInstance> _tools;

        /// <summary>
        /// The <see cref="ToolInstance"/> if toolIndex is <c>-1</c>
        /// </summary>
        private readonly ToolInstance _freeToolInstance;

        private readonly ToolProfile _consumerProfile;

        /// <param name="type">The type of the consumer</param>
        /// <param name="consumerProfile">The profile of the consumer (e.g., it's max speed, etc.)</param>
        /// <param name="tools">All the possible tool instances</param>
        /// <param name="linearPulseDistance">The resolution of the consumer if it is linear (in microns)</param>
        /// <param name="angularPulseDistance">The resolution of the consumer if it is angular (in radians)</param>
        public MotionConsumer(ConsumerType type, ToolProfile consumerProfile, IReadOnlyList<ToolInstance> tools, double linearPulseDistance, double angularPulseDistance)
        {
            Type = type;
            _consumerProfile = consumerProfile;
            _tools = tools;
            LinearPulseDistance = linearPulseDistance;
            AngularPulseDistance = angularPulseDistance;
            // Built once here, so GetTool(-1) always returns the same instance. It shares the
            // consumer profile object and has zero offset, zero theta adjustment and no up or down
            // delay.
            _freeToolInstance = new ToolInstance("Free", _consumerProfile, offset: Point.Zero, thetaAdjustment: 0, upDelay: 0, downDelay: 0);
        }

        public ConsumerType Type { get; }
        public double LinearPulseDistance { get; }
        public double AngularPulseDistance { get; }

        /// <summary>
        /// Get the <see cref="ToolProfile"/> for the current tool. A tool index of <c>-1</c> corresponds to a "free tool"
        /// </summary>
        public ToolProfile GetProfile(int toolIndex)
        {
            // Index -1 returns the consumer profile itself, which is the same object the free tool
            // holds, so both paths agree.
            return toolIndex == -1 ? _consumerProfile : _tools[toolIndex].Profile;
        }

        /// <summary>
        /// Get the <see cref="ToolInstance"/> for the current tool. A tool index of <c>-1</c> corresponds to a "free tool"
        /// </summary>
        public ToolInstance GetTool(int toolIndex)
        {
            return toolIndex == -1 ? _freeToolInstance : _tools[toolIndex];
        }

        public ToolProfile ConsumerProfile => _consumerProfile;
        public IReadOnlyList<ToolInstance> Instances => _tools;
    }
}
