using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.PartLibrary
{
    /// <summary>
    /// Provide methods to build an object from type Settings.
    /// </summary>
    public static class AppSettingsXmlReader
    {
        /// <summary>
        /// Create a new dictionary of builders, indexed by version number.
        /// </summary>
        private static Dictionary<int, AtomicObjectBuilderMethod<AppSettings>> GetBuilders()
        {
            // The keys must stay in step with the builder dictionary in AppSettingsXmlBuilder.
            return new Dictionary<int, AtomicObjectBuilderMethod<AppSettings>>
            {
                {1, Build0001}, // The original version
            };
        }


        /// <summary>
        /// The available builders for this class in a thread safe dictionary.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<AppSettings> Builders = new AtomicObjectBuilderDictionary<AppSettings>(GetBuilders());


        /// <summary>
        /// Try to build the data object for this element. If failure, add to the error record.
        /// </summary>
        public static AppSettings BuildObject(XElement element, int version, AtomicErrorRecord errorRecord)
        {
            // Choosing a builder for the version number, and the fallback for an unknown version,
            // both happen inside AtomicReader.BuildObject.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }


        /// <summary>
        /// Try to build the data object version 0001 for this element. If failure, add to the error record.
        /// </summary>
        private static AppSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Fills the properties whose AtomicVersion is numbered 1; any problems are added to
            // errorRecord.
            return AtomicReader.BuildObject<AppSettings>(element, 1, errorRecord);
        }
    }
}
