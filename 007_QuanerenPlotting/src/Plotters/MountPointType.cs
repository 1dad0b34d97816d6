using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Plotting;

namespace Quaneren.Plotting.Plotters
{
    /// <summary>
    /// Mount Point types.
    /// </summary>
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum MountPointType
    {
        /// <summary>
        /// The mount point is not assigned to a tool.. 
        /// </summary>
        [Description("UnusedMountPointType")]
        [EnumMember]
        Unused = 0,

        /// <summary>
        /// Each Description holds a resource key for the display name, not the display text itself.
        /// </summary>
        [Description("MarkingMountPointType")]
        [EnumMember]
        Marking,

        [Description("SteeringMountPointType")]
        [EnumMember]
        Steering,

        [Description("DrillingMountPointType")]
        [EnumMember]
        Drilling
    }
}
