/*
 * Defines a concrete rectangular plotter type that adds no behaviour of its own and only forwards
 * both constructor forms to the shared base class. Its data contract name lets it serialize and
 * deserialize as a distinct type.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting.Plotters
{
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "AdvantagePlotter", Namespace = "http://quaneren.com/xml/plotting")]
    public class AdvantagePlotter
        :QuanerenRectangularPlotter
    {
        /// <summary>
        /// The base class takes the motion limits from machineInfo and leaves curve speed
        /// unlimited.
        /// </summary>
        public AdvantagePlotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo connectionInfo,
            QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings)
            :base(mountPoints, connectionInfo, machineInfo, controllerSettings)
        {
        }

        /// <summary>
        /// Passes the caller's dimensions and motion limits through unchanged.
        /// </summary>
        public AdvantagePlotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo connectionInfo,
            QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings,
            PositiveDouble width, PositiveDouble length, PositiveDouble frameLength,
            PositiveDouble maxFreeSpeed, PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration)
            : base(mountPoints, connectionInfo, machineInfo, controllerSettings, width, length, frameLength,
                   maxFreeSpeed, maxCurveSpeed, maxAcceleration)
        {
        }
    }
}
