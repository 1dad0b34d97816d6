/*
 * Reads a CreasingTool from XML by picking the reader registered for the requested version.
 * Version 1 is the only entry; it builds the object from the element's version-1 property data and
 * reports problems to the error record.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Core.Plotting
{
    [AtomicBuilderMethod("BuildObject")]
    public static class CreasingToolXmlReader
    {
        /// <summary>
        /// An explicit static constructor makes the runtime run the Builders initializer on the
        /// first use of the class.
        /// </summary>
        static CreasingToolXmlReader()
        {
        }

        #region Xml Readers

        private static Dictionary<int, AtomicObjectBuilderMethod<CreasingTool>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<CreasingTool>>()
            {
                {1, Build0001},
            };
        }

        /// <summary>
        /// This dispatches on version through Builders and passes the element and error record
        /// along.
        /// </summary>
        public static CreasingTool BuildObject(XElement element, int version, CreasingTool defaultValue, AtomicErrorRecord errorRecord)
            => Builders.BuildObject(element, version, errorRecord);

        private static CreasingTool Build0001(XElement element, AtomicErrorRecord errorRecord)
            => AtomicReader.BuildObject<CreasingTool>(element, 1, errorRecord);

        private static readonly AtomicObjectBuilderDictionary<CreasingTool> Builders = new AtomicObjectBuilderDictionary<CreasingTool>(GetBuilders()); 
        #endregion
    }
}
