using System.Xml.Linq;

namespace Workflow.Data.Configuration
{
    /// <summary>
    /// These are the XML names of a configured destination.
    /// </summary>
    public static class DestinationXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Name = XName.Get("Name");
            public static readonly XName Path = XName.Get("Path");
            public static readonly XName BackgroundColor = XName.Get("BackgroundColor");
            public static readonly XName ImagePath = XName.Get("ImagePath");
        }
    }
}
