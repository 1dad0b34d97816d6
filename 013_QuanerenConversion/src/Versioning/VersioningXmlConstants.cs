/*
 * Defines the shared XML name "Versions", exposed as Root.
 */
using System.Xml.Linq;

namespace Quaneren.Conversion.Versioning
{
    public static class VersioningXmlConstants
    {
        public static readonly XName Root = XName.Get("Versions");
    }
}
