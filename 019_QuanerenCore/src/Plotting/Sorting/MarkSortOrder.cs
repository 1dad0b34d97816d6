/*
 * Names four marking orders; the data contract attributes make each value serialize by its member
 * name.
 */
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [DataContract]
    public enum MarkSortOrder
    {
        [EnumMember] Normal,
        [EnumMember] MarkAllFirstThenPause,
        [EnumMember] MarkAllFirstThenContinue,
        [EnumMember] MarkFirstEachPattern
    }
}
