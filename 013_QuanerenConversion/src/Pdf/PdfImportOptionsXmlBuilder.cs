/*
 * Serializes PdfImportOptions to an XElement through a table that maps format version numbers to
 * builder methods. Version 1 is the only entry, and its builder emits the property elements for
 * version 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Conversion.Pdf
{
    public static class PdfImportOptionsXmlBuilder
    {
        #region Private Fields

        /// <summary>
        /// Built once at type initialization from GetBuilders; a new format version needs another
        /// entry there.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<PdfImportOptions> Builders =
            new AtomicElementBuilderDictionary<PdfImportOptions>(GetBuilders());

        #endregion

        #region Public Methods

        public static XElement BuildElement(XName name, PdfImportOptions data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        #endregion

        #region Private Builders

        private static Dictionary<int, AtomicElementBuilderMethod<PdfImportOptions>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<PdfImportOptions>>()
            {
                { 1, Build0001 },
            };
        }

        private static IEnumerable<XElement> Build0001(PdfImportOptions data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }

        #endregion
    }
}
