using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Provides methods to read an instance of a <see cref="Quaneren.Core.Plotting.CreasingTool"/>
    /// from an <see cref="XElement"/>.
    /// </summary>
    [AtomicBuilderMethod(nameof(BuildObject))]
    public static class CreasingToolXmlReader
    {
        /// <summary>
        /// The keys are XML format versions read back from stored data. The table must list every
        /// version that the matching builder can write.
        /// </summary>
        private static Dictionary<Int32, AtomicObjectBuilderMethod<CreasingTool>> GetBuilders()
        {
            var builders = new Dictionary<Int32, AtomicObjectBuilderMethod<CreasingTool>>();

            builders[1] = Build0001;

            return builders;
        }

        ///
        public static CreasingTool BuildObject(XElement element, Int32 version, CreasingTool defaultValue, AtomicErrorRecord errorRecord)
        {
            // The version selects the reader from Builders, and errors go to errorRecord.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        /// <summary>
        /// Converts an instance of a <see cref="XElement"/> to an instance of a <see cref="Quaneren.Core.Plotting.CreasingTool"/>
        /// using XML version <c>0001</c>.
        /// </summary>
        /// <param name="element">
        /// The instance of a <see cref="XElement"/> to convert to a
        /// <see cref="Quaneren.Core.Plotting.CreasingTool"/>.
        /// </param>
        /// <param name="errorRecord">
        /// An optional container to record deserialization errors.
        /// </param>
        /// <returns>
        /// An instance of a <see cref="Quaneren.Core.Plotting.CreasingTool"/>.
        /// </returns>
        private static CreasingTool Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Version 1 reads the registered property elements back into a new tool.
            return AtomicReader.BuildObject<CreasingTool>(element, 1, errorRecord);
        }

        private static readonly AtomicObjectBuilderDictionary<CreasingTool> Builders = new AtomicObjectBuilderDictionary<CreasingTool>(GetBuilders());
    }
}
