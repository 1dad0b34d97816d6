using System.Xml.Linq;

namespace Workflow.Data.Configuration
{
    /// <summary>
    /// These are the XML names of a column configuration and of its column items.
    /// </summary>
    public static class ColumnConfigurationXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Name = XName.Get("Name");
            public static readonly XName IsDefault = XName.Get("IsDefault");
            public static readonly XName ColumnItems = XName.Get("ColumnItems");
        }
    }

    public static class ColumnItemXmlConstants
    {
        public static class V0001
        {
            public static readonly XName ColumnName = XName.Get("ColumnName");
            public static readonly XName ColumnGroup = XName.Get("ColumnGroup");
        }
    }

    /// <summary>
    /// These are the XML names of the output file naming tags.
    /// </summary>
    public static class TagXmlConstants
    {
        public static class V0001
        {
            public static readonly XName OutputFileTags = XName.Get("OutputFileTags");
            public static readonly XName Enabled = XName.Get("Enabled");
            public static readonly XName DateFormat = XName.Get("DateFormat");
        }
    }
}
