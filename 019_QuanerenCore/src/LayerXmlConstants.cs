using System.Xml.Linq;

namespace Quaneren.Core
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="Layer"/> type.
    /// </summary>
    public static class LayerXmlConstants
    {
        /// <summary>
        /// Defines the XML constants for each supported version of the <see cref="Layer"/> type.
        /// </summary>
        public static class V0001
        {
            /// <summary>
            /// The identifier.
            /// </summary>
            public static readonly XName Id = XName.Get(nameof(Id));

            /// <summary>
            /// The name.
            /// </summary>
            public static readonly XName Name = XName.Get(nameof(Name));
        }
    }
}
