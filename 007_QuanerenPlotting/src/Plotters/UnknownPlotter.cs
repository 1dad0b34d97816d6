/*
 * A concrete plotter with no table geometry. It keeps everything the base class stores, so it can
 * be saved and loaded like any other plotter, but it reports itself as unsupported and cannot
 * compute placement bounds.
 */
namespace Quaneren.Plotting.Plotters
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Reflection;

    using Quaneren.Core.Geometry;
    using Quaneren.Core.Plotting;
    using Quaneren.Plotting.Info;

    [DataContract(Name = "UnknownPlotter", Namespace = "http://quaneren.com/xml/plotting")]
    [Obfuscation(Exclude = true)]
    public class UnknownPlotter : Plotter
    {
        /// <summary>
        /// No size is computed here, unlike in RectangularPlotter, so machine info may be null.
        /// </summary>
        public UnknownPlotter(IEnumerable<MountPoint>    mountPoints,
                              ConnectionInfo             connectionInfo,
                              QueryMachineInfoResult     machineInfo,
                              QueryControllerSettingsResult controllerSettings)
            : base(mountPoints, connectionInfo, machineInfo, controllerSettings) { }

        public override bool IsSupported()
        {
            return false;
        }

        /// <summary>
        /// Throws for any input, so callers should check IsSupported before asking for start
        /// bounds.
        /// </summary>
        public override RectangularBounds CalcMaxStartBounds(double                       lowerBoundX,
                                                             double                       lowerBoundY,
                                                             double                       jobWidth,
                                                             double                       jobHeight,
                                                             Dictionary<Tool, MountPoint> mountPointMap,
                                                             bool                         jobIsAbsolute)
        { throw new System.NotSupportedException(); }
    }
}
