/*
 * Lists plotter models for data-contract serialization; values count up from QuanerenLegacy = 0,
 * so inserting or reordering members shifts their numbers. They differ from DeviceCategory:
 * QuanerenM4 is 4 here but 1 there.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Plotting.Connections
{
    /// <summary>
    /// Plotter models.
    /// </summary>
    [DataContract(Name = "QuanerenPlotterType", Namespace = "http://quaneren.com/xml/plotting")]
    [Obfuscation(Exclude = true)]
    public enum QuanerenPlotterType
    {
        [EnumMember]
        QuanerenLegacy = 0,

        [EnumMember]
        QuanerenGeneration3,

        [EnumMember]
        QuanerenX5,

        [EnumMember]
        Quaneren7kM3,

        [EnumMember]
        QuanerenM4,

        [EnumMember]
        QuanerenM8,

        [EnumMember]
        QuanerenAdvantage,

        [EnumMember]
        QuanerenCarbon,

        [EnumMember]
        QuanerenAdvantageRadium,

        [EnumMember]
        QuanerenAdvantageArgon,

        [EnumMember]
        Unknown,

        [EnumMember]
        Emulator
    }
}
