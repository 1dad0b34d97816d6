/*
 * Reads a DrillTool from XML through a table of readers keyed by version. Version 1 is the only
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
    public static class DrillToolXmlReader
    {
        #region Xml Readers

        private static Dictionary<int, AtomicObjectBuilderMethod<DrillTool>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<DrillTool>>()
            {
                {1, Build0001},
            };
        }

        /// <summary>
        /// AtomicReader.BuildObject picks the reader for the given version from Builders.
        /// </summary>
        public static DrillTool BuildObject(XElement element, int version, DrillTool defaultValue, AtomicErrorRecord errorRecord)
            => AtomicReader.BuildObject(Builders, element, version, errorRecord);

        private static DrillTool Build0001(XElement element, AtomicErrorRecord errorRecord)
            => AtomicReader.BuildObject<DrillTool>(element, 1, errorRecord);

        private static readonly AtomicObjectBuilderDictionary<DrillTool> Builders = new AtomicObjectBuilderDictionary<DrillTool>(GetBuilders()); 
        #endregion
    }
}
