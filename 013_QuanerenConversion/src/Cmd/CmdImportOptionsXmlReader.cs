/*
 * Rebuilds CmdImportOptions from XML, mirroring the builder. A version-keyed table with a single
 * version-1 entry is handed to AtomicReader along with the element, the requested version and an
 * error record.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;


namespace Quaneren.Conversion.Cmd
{
    public class CmdImportOptionsXmlReader
    {
        #region Private Methods

        private static Dictionary<int, AtomicObjectBuilderMethod<CmdImportOptions>> GetBuilders()
        {
            var dictionary = new Dictionary<int, AtomicObjectBuilderMethod<CmdImportOptions>>
            {
                { 1, Build0001 }
            };
            return dictionary;
        }

        private static readonly AtomicObjectBuilderDictionary<CmdImportOptions> Builders = new AtomicObjectBuilderDictionary<CmdImportOptions>(GetBuilders());

        /// <summary>
        /// The element, version and error record go straight to AtomicReader together with the
        /// builder table.
        /// </summary>
        public static CmdImportOptions BuildObject(XElement element, int version, Func<CmdImportOptions> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        /// <summary>
        /// Handles version 1 by calling the generic reader with that version number.
        /// </summary>
        private static CmdImportOptions Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<CmdImportOptions>(element, 1, errorRecord);
        }

        #endregion
    }
}
