using System.Xml.Linq;

using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="NotchTool"/> type.
    /// </summary>
    public static class NotchToolXmlConstants
    {
        /// <summary>
        /// Defines the XML constants for each supported version of the <see cref="NotchTool"/> type.
        /// </summary>
        public static class V0001
        {
            /// <summary>
            /// The width of the notch, in mm.
            /// </summary>
            public static readonly XName Width = XName.Get(nameof(Width));
        }
    }
}
