/*
 * Defines a rectangular plotter type that reports itself as unsupported, overriding the base
 * class, which reports true. Its three constructors differ only in which dimensions and motion
 * limits the caller gives and which come from the machine info.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting.Plotters
{
    /// <summary>
    ///     Encapsulates an Quaneren rectangular plotter
    /// </summary>
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "ExportPlotter", Namespace = "http://quaneren.com/xml/plotting")]
    public class ExportPlotter
        :QuanerenRectangularPlotter
    {
        /// <summary>
        /// The caller supplies every dimension and motion limit, and each is passed through
        /// unchanged.
        /// </summary>
        public ExportPlotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo connectionInfo,
            QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings,
            PositiveDouble width, PositiveDouble length, PositiveDouble frameLength,
            PositiveDouble maxFreeSpeed, PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration)
            : base(mountPoints, connectionInfo, machineInfo, controllerSettings, width, length, frameLength,
                   maxFreeSpeed, maxCurveSpeed, maxAcceleration)
        {
        }

        public ExportPlotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo connectionInfo,
            QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings)
            :base(mountPoints, connectionInfo, machineInfo, controllerSettings)
        {
        }

        /// <summary>
        /// The caller supplies the dimensions, but free speed and acceleration come from
        /// machineInfo, which must not be null here. Curve speed is left unlimited as positive
        /// infinity.
        /// </summary>
        public ExportPlotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo connectionInfo,
            QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings,
            PositiveDouble width, PositiveDouble length, PositiveDouble frameLength)
            : base(mountPoints, connectionInfo, machineInfo, controllerSettings, width, length, frameLength,
                   new PositiveDouble(machineInfo.MaxFreeSpeed), new PositiveDouble(double.PositiveInfinity),
                   new PositiveDouble(machineInfo.MaxAccel))
        {
        }

        public override bool IsSupported()
        {
            // Returns false where the base class returns true.
            return false;
        }
    }
}
