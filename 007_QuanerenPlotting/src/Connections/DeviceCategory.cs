using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Plotting.Connections
{
    /// <summary>
    /// Categories of devices found on a connection.
    /// </summary>
    [DataContract(Name = "DeviceCategory", Namespace = "http://quaneren.com/xml/plotting")]
    [Obfuscation(Exclude = true)]
    public enum DeviceCategory
    {
        /// <summary>
        /// The numbering differs from QuanerenPlotterType, so a category and a plotter type with
        /// the same name do not share a value.
        /// </summary>
        [EnumMember]
        QuanerenGeneration3 = 0,

        [EnumMember]
        QuanerenM4,

        [EnumMember]
        QuanerenM8,

        [EnumMember]
        QuanerenAdvantage,

        [EnumMember]
        QuanerenLegacy,

        /// <summary>
        /// Discovery uses this for any reply whose category is not a known plotter.
        /// </summary>
        [EnumMember]
        UnknownQuaneren,

        [EnumMember]
        Gerber,

        [EnumMember]
        HPGL,

        [EnumMember]
        Unknown
    }
}
