using Quaneren.MotionControl.Engine.Elements;

namespace Quaneren.MotionControl.Engine
{
    /// <summary>
    /// This represents a tool for the current motion control system. Tools are different from the actual machine
    /// primarily due to different accelerations, LOM optimizations (via element lengths), and velocities
    /// </summary>
    public class ToolInstance
    {
        /// <param name="type">A string that describes the tool</param>
        /// <param name="profile">The tool profile</param>
        /// <param name="offset">The reference frame of the tool</param>
        /// <param name="thetaAdjustment">The orientation of the tool relative to the reference frame</param>
        /// <param name="upDelay">How long to delay after the tool goes up before any other movement occurs (in microseconds)</param>
        /// <param name="downDelay">How long to delay after the tool goes down before any other movement occurs (in microseconds)</param>
        public ToolInstance(string type, ToolProfile profile, Point offset, double thetaAdjustment, double upDelay, double downDelay)
        {
            // Nothing is validated here. Offset, ThetaAdjustment and the delays stay settable
            // after construction.
            Type = type;
            Profile = profile;
            Offset = offset;
            ThetaAdjustment = thetaAdjustment;
            UpDelay = upDelay;
            DownDelay = downDelay;
        }

        /// <summary>
        /// A string that describes the tool
        /// </summary>
        public string Type { get; }

        /// <summary>
        /// The tool profile
        /// </summary>
        public ToolProfile Profile { get; }

        /// <summary>
        /// The reference frame of the tool
        /// </summary>
        public Point Offset { get; set; }

        /// <summary>
        /// The orientation of the tool relative to the reference frame
        /// </summary>
        public double ThetaAdjustment { get; set; }

        /// <summary>
        /// How long to delay after the tool goes up before any other movement occurs (in microseconds)
        /// </summary>
        public double UpDelay { get; set; }

        /// <summary>
        /// How long to delay after the tool goes down before any other movement occurs (in microseconds)
        /// </summary>
        public double DownDelay { get; set; }
    }

    /// <summary>
    /// This describes the "physical profile" of a motion system consumer (e.g., a tool, z-axis, xy-stage, etc.) This includes
    /// the maximum accelerations and velocities a consumer can perform, as well as LOM optimizations (via element lengths)
    /// </summary>
    /// <remarks>
    /// These values would have been in the XML tool profile section of the machine config file
    /// </remarks>
    public class ToolProfile
    {
        /// <param name="supportsTheta">Whether the consumer has a theta axis to control its rotation</param>
        /// <param name="isSteered">Whether the theta axis will autoercent (e.g., the tool does not have to be perpendicular on a curve)</param>
        /// <param name="maxAcceleration">The maximum linear positive acceleration the consumer can attain (in microns/seconds^2)</param>
        /// <param name="maxDeceleration">The maximum linear negative acceleration the consumer can attain (in microns/seconds^2)</param>
        /// <param name="maxVelocity">The maximum linear velocity the consumer can attain (in microns/seconds)</param>
        /// <param name="maxThetaAcceleration">The maximum theta positive acceleration the consumer can attain (in revolutions/seconds^2)</param>
        /// <param name="maxThetaDeceleration">The maximum theta negative acceleration the consumer can attain (in revolutions/seconds^2)</param>
        /// <param name="maxThetaVelocity">The maximum theta velocity the consumer can attain (in revolutions/seconds)</param>
        /// <param name="reducedAccelerationElementLength">Lengths smaller than this value will adjust the accelerations according to fractions specified by <c>accelerationLengthFractions</c>. Used to optimize LOM consumers</param>
        /// <param name="accelerationLengthFractions">Fractions of the LOM optimization threshold. Use <c>0, 1</c> if optimization is disabled</param>
        /// <param name="accelerationFractions">Acceleration fractions of the positive and negative accelerations. Use <c>0, 1</c> if optimization is disabled</param>
        public ToolProfile(bool supportsTheta, bool isSteered,
                           double maxAcceleration, double maxDeceleration, double maxVelocity,
                           double maxThetaAcceleration, double maxThetaDeceleration, double maxThetaVelocity,
                           double reducedAccelerationElementLength, double[] accelerationLengthFractions, double[] accelerationFractions)
        {
            // The two fraction arrays are kept by reference and must be the same length with at
            // least two entries. GetLengthLimitedAcceleration indexes both arrays with the same
            // positions, and always reads index 0 and index 1.
            SupportsTheta = supportsTheta;
            IsSteered = isSteered;
            // The linear limits stay settable, so profiles that share this object all see a
            // change. The free tool shares the consumer profile in this way.
            MaxAcceleration = maxAcceleration;
            MaxDeceleration = maxDeceleration;
            MaxVelocity = maxVelocity;
            MaxThetaAcceleration = maxThetaAcceleration;
            MaxThetaDeceleration = maxThetaDeceleration;
            MaxThetaVelocity = maxThetaVelocity;
            ReducedAccelerationElementLength = reducedAccelerationElementLength;
            AccelerationElementLengthFractions = accelerationLengthFractions;
            AccelerationFractions = accelerationFractions;
        }

        /// <summary>
        /// Whether the consumer has a theta axis to control its rotation
        /// </summary>
        public bool SupportsTheta { get; }

        /// <summary>
        /// Whether the theta axis will autoercent (e.g., the tool does not have to be perpendicular on a curve)
        /// </summary>
        public bool IsSteered { get; }

        /// <summary>
        /// The maximum linear positive acceleration the consumer can attain (in microns/seconds^2)
        /// </summary>
        public double MaxAcceleration { get; set; }

        /// <summary>
        /// The maximum linear negative acceleration the consumer can attain (in microns/seconds^2)
        /// </summary>
        public double MaxDeceleration { get; set; }

        /// <summary>
        /// The maximum linear velocity the consumer can attain (in microns/seconds)
        /// </summary>
        public double MaxVelocity { get; set; }

        /// <summary>
        /// The maximum theta positive acceleration the consumer can attain (in revolutions/seconds^2)
        /// </summary>
        public double MaxThetaAcceleration { get; }

        /// <summary>
        /// The maximum theta negative acceleration the consumer can attain (in revolutions/seconds^2)
        /// </summary>
        public double MaxThetaDeceleration { get; }

        /// <summary>
        /// The maximum theta velocity the consumer can attain (in revolutions/seconds)
        /// </summary>
        public double MaxThetaVelocity { get; }

        /// <summary>
        /// Lengths smaller than this value will adjust the accelerations according to fractions specified by <c>accelerationLengthFractions</c>. Used to optimize LOM consumers
        /// </summary>
        public double ReducedAccelerationElementLength { get; }

        /// <summary>
        /// Fractions of the LOM optimization threshold. Use <c>0, 1</c> if optimization is disabled
        /// </summary>
        public double[] AccelerationElementLengthFractions { get; }

        /// <summary>
        /// Acceleration fractions of the positive and negative accelerations. Use <c>0, 1</c> if optimization is disabled
        /// </summary>
        public double[] AccelerationFractions { get; }
    }
}
