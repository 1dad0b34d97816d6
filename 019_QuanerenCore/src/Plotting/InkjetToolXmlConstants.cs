using System.Xml.Linq;

using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="InkjetTool"/> type.
    /// </summary>
    public static class InkjetToolXmlConstants
    {
        /// <summary>
        /// Defines the XML constants for each supported version of the <see cref="InkjetTool"/> type.
        /// </summary>
        public static class V0001
        {
            /// <summary>
            /// The Dots per Inch (DPI).
            /// </summary>
            public static readonly XName DotsPerInch = XName.Get(nameof(DotsPerInch));
        }
    }
}
