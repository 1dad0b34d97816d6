using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.PartLibrary
{
    /// <summary>
    /// Provide methods to build an Xml element from type Settings.
    /// </summary>
    public static class AppSettingsXmlBuilder
    {
        /// <summary>
        /// Create a new dictionary of builders, indexed by version number.
        /// </summary>
        private static Dictionary<int, AtomicElementBuilderMethod<AppSettings>> GetBuilders()
        {
            // Add each new file version here and in AppSettingsXmlReader together, so any version
            // that can be written can also be read back.
            return new Dictionary<int, AtomicElementBuilderMethod<AppSettings>>
            {
                {1, Build0001}, // The original version
            };
        }


        /// <summary>
        /// The available builders for this class in a thread safe dictionary.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<AppSettings> Builders = new AtomicElementBuilderDictionary<AppSettings>(GetBuilders());


        /// <summary>
        /// Build an element representing this object.
        /// </summary>
        /// <param name="name">The name of the element to create.</param>
        /// <param name="data">The application settings data to use to build the element.</param>
        /// <param name="version">The version of the element.</param>
        public static XElement BuildElement(XName name, AppSettings data, int version)
        {
            // Ensure that we have a builder for this version
            var versionUsed = Builders.ContainsKey(version) ? version : Builders.Last().Key;

            // Create an attribute for the version
            var versionAttribute = new XAttribute(AppSettingsXmlConstants.Version, versionUsed);

            // Get a builder for a root level element
            var builder = Builders[versionUsed];

            // Build the element
            return new XElement(name, versionAttribute, builder(data));
        }


        /// <summary>
        /// Build method for version 0001.
        /// </summary>
        private static IEnumerable<XElement> Build0001(AppSettings data)
        {

            // The argument 1 must match the version number given to each AtomicVersion in
            // AppSettings, or those properties are left out.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
