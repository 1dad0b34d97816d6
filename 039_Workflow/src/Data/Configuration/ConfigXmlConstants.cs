/*
 * Defines the XML names for the Config document: the root, the version attribute, and the element
 * names for format version 1.
 */
using System.Xml.Linq;

namespace Workflow.Data.Configuration
{
    public static class ConfigXmlConstants
    {
        /// <summary>
        /// 1 is the only version that ConfigXmlBuilder and ConfigXmlReader have routines for.
        /// </summary>
        public static readonly int CurrentVersion = 1;

        public static readonly XName Root = XName.Get("Config");
        public static readonly XName Version = XName.Get("Version");

        /// <summary>
        /// Element names are grouped per format version, so a later version can use its own names
        /// while version 1 stays readable.
        /// </summary>
        public static class V0001
        {
            public static readonly XName CsvFormat = XName.Get("CsvFormat");
            public static readonly XName PatternPath = XName.Get("PatternPath");
            public static readonly XName ProductIdPath = XName.Get("ProductIdPath");
            public static readonly XName OrderPath = XName.Get("OrderPath");
            public static readonly XName OutputFileNaming = XName.Get("OutputFileNaming");
            public static readonly XName Destinations = XName.Get("Destinations");
            public static readonly XName ColumnConfigurations = XName.Get("ColumnConfigurations");
        }
    }
}
