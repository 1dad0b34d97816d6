/*
 * Rebuilds PdfImportOptions from an XElement using a table that maps format version numbers to
 * reader methods; version 1 is the only entry.
 */
using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Conversion.Pdf
{
    public class PdfImportOptionsXmlReader
    {
        #region Private Fields

        /// <summary>
        /// Built once from GetBuilders when the type initializes. BuildObject hands this table, the
        /// element, the version and the error record to AtomicReader.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<PdfImportOptions> Builders =
            new AtomicObjectBuilderDictionary<PdfImportOptions>(GetBuilders());

        #endregion

        #region Public Methods

        public static PdfImportOptions BuildObject(XElement element, int version,
            Func<PdfImportOptions> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<PdfImportOptions>(Builders, element, version, errorRecord);
        }

        #endregion

        #region Private Builders

        private static Dictionary<int, AtomicObjectBuilderMethod<PdfImportOptions>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<PdfImportOptions>>()
            {
                { 1, Build0001 },
            };
        }

        private static PdfImportOptions Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Reading version 1 is delegated to AtomicReader's generic object builder with version
            // 1.
            return AtomicReader.BuildObject<PdfImportOptions>(element, 1, errorRecord);
        }

        #endregion
    }
}
