/*
 * Serializes CmdExportOptions to XML through a table of builders keyed by format version. The
 * requested version selects the builder, and version 1 writes the settings' property elements for
 * version 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Conversion.Cmd
{
    public static class CmdExportOptionsXmlBuilder
    {
        static readonly AtomicElementBuilderDictionary<CmdExportOptions> Builders =
            new AtomicElementBuilderDictionary<CmdExportOptions>(GetBuilders());

        /// <summary>
        /// Version 1 is currently the only registered format.
        /// </summary>
        static Dictionary<int, AtomicElementBuilderMethod<CmdExportOptions>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<CmdExportOptions>>
            {
                {1, Build0001}
            };
        }

        /// <summary>
        /// The version argument selects which registered builder produces the child elements under
        /// the given name.
        /// </summary>
        public static XElement BuildElement(XName name, CmdExportOptions data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        private static IEnumerable<XElement> Build0001(CmdExportOptions data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
