/*
 * Defines the products as an enum, each member tagged with a protobuf original name equal to its
 * own.
 */
using Google.Protobuf.Reflection;

namespace Quaneren.Plotting.Data
{
    public enum Product
    {
        /// <summary>
        /// Listed first, so it takes value 0, the default for any unset Product.
        /// </summary>
        [OriginalName("Unknown")]
        Unknown,
        [OriginalName("PatternSmith")]
        PatternSmith,
        [OriginalName("CadShot")]
        CadShot,
        [OriginalName("HideShot")]
        HideShot,
    }
}
