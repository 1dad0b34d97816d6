/*
 * Reads DxfExportOptions back from XML, mirroring the builder. BuildObject hands the version-keyed
 * table, the element, the version and the error record to AtomicReader. Only version 1 is
 * registered, and Build0001 reads the properties for that version, passing the error record along.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Conversion.Dxf.Dxf
{
    // The common objects that are read are:
    // _________________
    // DxfExportOptions
    public static class DxfExportOptionsXmlReader
    {
        // Builder Map
        private static readonly AtomicObjectBuilderDictionary<DxfExportOptions> Builders =
            new AtomicObjectBuilderDictionary<DxfExportOptions>(GetBuilders());

        /// <summary>
        /// Keys here should match the builder's table, so each version that can be written can also
        /// be read back.
        /// </summary>
        private static Dictionary<int, AtomicObjectBuilderMethod<DxfExportOptions>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<DxfExportOptions>>
            {
                { 1, Build0001 }
            };
        }

        // Element Reader
        public static DxfExportOptions BuildObject(XElement element, int version, Func<DxfExportOptions> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        // DxfExportOptions
        private static DxfExportOptions Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<DxfExportOptions>(element, 1, errorRecord);
        }
    }
}
