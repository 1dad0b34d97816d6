/*
 * Defines a concrete rectangular plotter type that only forwards its two constructor forms to the
 * shared base class. Its data contract name keeps it distinct from the other plotter types when
 * serialized.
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
    [DataContract(Name = "M8Plotter", Namespace = "http://quaneren.com/xml/plotting")]
    public class M8Plotter : QuanerenRectangularPlotter
    {
        /// <summary>
        /// Motion limits come from machineInfo through the base class, with no curve speed limit.
        /// </summary>
        public M8Plotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo connectionInfo,
            QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings)
            :base(mountPoints, connectionInfo, machineInfo, controllerSettings)
        {
        }

        /// <summary>
        /// Passes explicit dimensions and motion limits straight to the base class.
        /// </summary>
        public M8Plotter(IEnumerable<MountPoint> mountPoints, ConnectionInfo connectionInfo,
            QueryMachineInfoResult machineInfo, QueryControllerSettingsResult controllerSettings,
            PositiveDouble width, PositiveDouble length, PositiveDouble frameLength,
            PositiveDouble maxFreeSpeed, PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration)
            : base(mountPoints, connectionInfo, machineInfo, controllerSettings, width, length, frameLength,
                   maxFreeSpeed, maxCurveSpeed, maxAcceleration)
        {
        }
    }
}
