/*
 * Writes DxfExportOptions to XML. BuildElement passes the version-keyed builder table to
 * AtomicBuilder, which picks the method for the requested version. Only version 1 is registered,
 * and Build0001 emits the object's property elements for that version.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Xml.Linq;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;

namespace Quaneren.Conversion.Dxf.Dxf
{
    // The common objects that are created and built are:
    // _________________
    // DxfExportOptions
    public static class DxfExportOptionsXmlBuilder
    {
        // Builder Map
        private static readonly AtomicElementBuilderDictionary<DxfExportOptions> Builders = 
            new AtomicElementBuilderDictionary<DxfExportOptions>(GetBuilders());

        /// <summary>
        /// Each settings XML version maps to one builder method, so a new version needs both an
        /// entry here and a matching method.
        /// </summary>
        private static  Dictionary<int, AtomicElementBuilderMethod<DxfExportOptions>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<DxfExportOptions>>
            {
                { 1, Build0001  }
            };
        }


        // Build Element
        public static XElement BuildElement(XName name, DxfExportOptions data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        // DxfExportOptions
        private static IEnumerable<XElement> Build0001(DxfExportOptions data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
