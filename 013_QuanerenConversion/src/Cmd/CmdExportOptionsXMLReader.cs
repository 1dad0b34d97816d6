/*
 * Rebuilds CmdExportOptions from XML through a table of readers keyed by format version. The
 * requested version selects the reader, and any problems are collected in the supplied error
 * record rather than stopping the read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Conversion.Cmd
{
    public static class CmdExportOptionsXmlReader
    {
        static readonly AtomicObjectBuilderDictionary<CmdExportOptions> Builders =
                new AtomicObjectBuilderDictionary<CmdExportOptions>(GetBuilders());

        /// <summary>
        /// Version 1 is the only registered format, to match the XML builder.
        /// </summary>
        static Dictionary<int, AtomicObjectBuilderMethod<CmdExportOptions>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<CmdExportOptions>>
            {
                {1, Build0001}
            };
        }

        public static CmdExportOptions BuildObject(XElement element, int version, Func<CmdExportOptions> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            // The version argument chooses the builder method from the table, and the element and
            // error record are passed on to it.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        private static CmdExportOptions Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Reads the version-1 property elements back into a new options object, using the
            // reader functions declared on each AtomicElement.
            return AtomicReader.BuildObject<CmdExportOptions>(element, 1, errorRecord);
        }
    }
}
