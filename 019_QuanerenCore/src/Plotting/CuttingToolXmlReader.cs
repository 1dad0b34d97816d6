/*
 * Reads a CuttingTool from XML through a table of readers keyed by version. Version 1 is the only
 * entry; it builds the tool from the element's version-1 property data and records errors in the
 * error record.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Core.Plotting
{
    [AtomicBuilderMethod("BuildObject")]
    public static class CuttingToolXmlReader
    {
        static CuttingToolXmlReader()
        { }

        #region Xml Readers
        private static Dictionary<int, AtomicObjectBuilderMethod<CuttingTool>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<CuttingTool>>()
            {
                {1, Build0001},
            };
        }

        /// <summary>
        /// AtomicReader.BuildObject picks the reader for the given version from Builders.
        /// </summary>
        public static CuttingTool BuildObject(XElement element, int version, CuttingTool defaultValue, AtomicErrorRecord errorRecord)
            => AtomicReader.BuildObject(Builders, element, version, errorRecord);

        private static CuttingTool Build0001(XElement element, AtomicErrorRecord errorRecord)
            => AtomicReader.BuildObject<CuttingTool>(element, 1, errorRecord);

        private static readonly AtomicObjectBuilderDictionary<CuttingTool> Builders = new AtomicObjectBuilderDictionary<CuttingTool>(GetBuilders()); 
        #endregion
    }
}
