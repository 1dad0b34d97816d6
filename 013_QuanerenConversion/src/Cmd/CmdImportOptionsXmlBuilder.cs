/*
 * Turns a CmdImportOptions into an XElement by handing a version-keyed table of builders to the
 * shared AtomicBuilder. Only version 1 is registered, and it emits the stored property elements
 * for that version.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;


namespace Quaneren.Conversion.Cmd
{
    public static class CmdImportOptionsXmlBuilder
    {
        #region Public Methods

        /// <summary>
        /// The version argument is passed with the builder table to AtomicBuilder, and version 1 is
        /// the only entry.
        /// </summary>
        public static XElement BuildElement(XName name, CmdImportOptions data, int version)
        {
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        #endregion

        #region Private Methods

        private static Dictionary<int, AtomicElementBuilderMethod<CmdImportOptions>> GetBuilders()
        {
            var dictionary = new Dictionary<int, AtomicElementBuilderMethod<CmdImportOptions>>
            {
                { 1, Build0001 }
            };
            return dictionary;
        }

        /// <summary>
        /// Built once during static initialization from the dictionary returned by GetBuilders.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<CmdImportOptions> Builders = new AtomicElementBuilderDictionary<CmdImportOptions>(GetBuilders());

        private static IEnumerable<XElement> Build0001(CmdImportOptions data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }

        #endregion
    }
}
