using System.Xml.Linq;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="ContinuousTool"/> type.
    /// </summary>
    public static class ContinuousToolXmlConstants
    {
        /// <summary>
        /// Defines the XML constants for each supported version of the <see cref="ContinuousTool"/> type.
        /// </summary>
        public static class V0001
        {
            /// <summary>
            /// The default maximum speed.
            /// </summary>
            public static readonly XName DefaultMaxSpeed = XName.Get(nameof(DefaultMaxSpeed));
        }
    }
}
