using System.Xml.Linq;

namespace Quaneren.Core
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="HSLColor"/> type.
    /// </summary>
    public static class HSLColorXmlConstants
    {
        /// <summary>
        /// Defines the XML constants for each supported version of the <see cref="HSLColor"/> type.
        /// </summary>
        public static class V0001
        {
            /// <summary>
            /// The hue.
            /// </summary>
            public static readonly XName Hue = XName.Get(nameof(Hue));

            /// <summary>
            /// The saturation.
            /// </summary>
            public static readonly XName Saturation = XName.Get(nameof(Saturation));

            /// <summary>
            /// The lightness.
            /// </summary>
            public static readonly XName Lightness = XName.Get(nameof(Lightness));

            /// <summary>
            /// The alpha (transparency).
            /// </summary>
            public static readonly XName Alpha = XName.Get(nameof(Alpha));
        }
    }
}
