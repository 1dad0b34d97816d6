using System.Xml.Linq;

using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="DrillTool"/> type.
    /// </summary>
    public static class DrillToolXmlConstants
    {
        /// <summary>
        /// Defines the XML constants for each supported version of the <see cref="DrillTool"/> type.
        /// </summary>
        public static class V0001
        {
            /// <summary>
            /// The dwell time, in milliseconds.
            /// </summary>
            public static readonly XName DwellTime = XName.Get(nameof(DwellTime));
        }
    }
}
