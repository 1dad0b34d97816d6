using System.Xml.Linq;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="PunchTool"/> type.
    /// </summary>
    public static class PunchToolXmlConstants
    {
        /// <summary>
        /// Defines the XML constants for each supported version of the <see cref="PunchTool"/> type.
        /// </summary>
        public static class V0001
        {
            /// <summary>
            /// The revolutions of the punch around the circumference of the dot.
            /// </summary>
            public static readonly XName Revolutions = XName.Get(nameof(Revolutions));
        }
    }
}
