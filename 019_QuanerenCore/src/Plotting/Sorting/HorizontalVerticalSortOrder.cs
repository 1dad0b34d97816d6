/*
 * Deprecated sort order, HorizontalFirst or VerticalFirst. Obsolete without the error flag
 * produces a warning at each use and points to HorizontalVerticalSortingOrder.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [DataContract]
    [Obfuscation(Exclude = true)]
    [Obsolete("Use HorizontalVerticalSortingOrder instead!")]
    public enum HorizontalVerticalSortOrder
    {
        [EnumMember]
        HorizontalFirst,
        [EnumMember]
        VerticalFirst
    }
}
