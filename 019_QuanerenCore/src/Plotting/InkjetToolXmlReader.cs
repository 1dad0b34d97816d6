/*
 * Reads an InkjetTool from XML through a table of readers keyed by version. Version 1 is the only
 * entry; it builds the tool from the element's version-1 property data and records errors in the
 * error record.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
    [AtomicBuilderMethod("BuildObject")]
    public static class InkjetToolXmlReader
    {
        /// <summary>
        /// An explicit static constructor makes the runtime run the Builders initializer on the
        /// first use of the class.
        /// </summary>
        static InkjetToolXmlReader()
        { }

        #region Xml Readers

        private static Dictionary<int, AtomicObjectBuilderMethod<InkjetTool>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<InkjetTool>>()
            {
                {1, Build0001},
            };
        }

        /// <summary>
        /// AtomicReader.BuildObject picks the reader for the given version from Builders.
        /// </summary>
        public static InkjetTool BuildObject(XElement element, int version, InkjetTool defaultValue, AtomicErrorRecord errorRecord)
            => AtomicReader.BuildObject(Builders, element, version, errorRecord);

        private static InkjetTool Build0001(XElement element, AtomicErrorRecord errorRecord)
            => AtomicReader.BuildObject<InkjetTool>(element, 1, errorRecord);

        private static readonly AtomicObjectBuilderDictionary<InkjetTool> Builders = new AtomicObjectBuilderDictionary<InkjetTool>(GetBuilders()); 
        #endregion
    }
}
