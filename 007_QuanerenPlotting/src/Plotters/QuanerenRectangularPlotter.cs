/*
 * Holds the motion limits that the concrete rectangular plotter types share on top of the base
 * rectangular plotter: maximum free speed, curve speed and acceleration. These limits are
 * read-only after construction. They are either passed in or taken from the machine info, and are
 * serialized as data members. Two over/under-cut tuning values are kept out of serialization and
 * are reset to their defaults after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting.Plotters
{
    /// <summary>
    ///     Encapsulates an Quaneren rectangular plotter
    /// </summary>
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "QuanerenRectangularPlotter", Namespace = "http://quaneren.com/xml/plotting")]
    public abstract class QuanerenRectangularPlotter
        :RectangularPlotter
    {
        [DataMember(Name = "MaxFreeSpeed")] private PositiveDouble _maxFreeSpeed;

        [Obsolete][DataMember(Name = "MaxTextSpeed")] private PositiveDouble _maxTextSpeed;
        [DataMember(Name = "MaxCurveSpeed")] private PositiveDouble _maxCurveSpeed;
        [DataMember(Name = "MaxAcceleration")] private PositiveDouble _maxAcceleration;

        private const double OverUnderCutMinRadiusDefault = 4.2;
        private const double OverUnderCutClosenessDefault = 0.005;
        
        /// <summary>
        /// Returns true; ExportPlotter overrides this to return false.
        /// </summary>
        public override bool IsSupported()
        {
            return true;
        }
        public PositiveDouble MaxFreeSpeed { get { return _maxFreeSpeed; } }
        public PositiveDouble MaxCurveSpeed { get { return _maxCurveSpeed; } }
        public PositiveDouble MaxAcceleration { get { return _maxAcceleration; } }

        /// <summary>
        /// These are public, mutable fields that callers may adjust. They start at the defaults
        /// above and are not saved with the plotter.
        /// </summary>
        [IgnoreDataMember] public double OverUnderCutMinRadius = OverUnderCutMinRadiusDefault;
        [IgnoreDataMember] public double OverUnderCutCloseness = OverUnderCutClosenessDefault;

        protected QuanerenRectangularPlotter(IEnumerable<MountPoint> mountPoints,
            ConnectionInfo connectionInfo,
            QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings,PositiveDouble width, PositiveDouble length,
            PositiveDouble frameLength, PositiveDouble maxFreeSpeed, PositiveDouble maxCurveSpeed,
            PositiveDouble maxAcceleration)
            :base(mountPoints, connectionInfo, machineInfo, controllerSettings, width, length, frameLength)
        {
            _maxFreeSpeed = maxFreeSpeed;
            _maxCurveSpeed = maxCurveSpeed;
            _maxAcceleration = maxAcceleration;
        }

        /// <summary>
        /// machineInfo is dereferenced here, so it must not be null. Curve speed gets no limit
        /// because positive infinity is used.
        /// </summary>
        protected QuanerenRectangularPlotter(IEnumerable<MountPoint> mountPoints,
            ConnectionInfo connectionInfo,
            QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings)
            :base(mountPoints, connectionInfo, machineInfo, controllerSettings)
        {
            _maxFreeSpeed = new PositiveDouble(machineInfo.MaxFreeSpeed);
            _maxCurveSpeed = new PositiveDouble(double.PositiveInfinity);
            _maxAcceleration = new PositiveDouble(machineInfo.MaxAccel);
        }

        /// <summary>
        /// DataContractSerializer creates objects without running constructors or field
        /// initializers, so without this callback the two ignored fields would be zero after
        /// loading.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            OverUnderCutMinRadius = OverUnderCutMinRadiusDefault;
            OverUnderCutCloseness = OverUnderCutClosenessDefault;
        }
    }
}
