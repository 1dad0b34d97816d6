using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.CadShotVision.Settings
{
    internal static class SettingsXmlBuilder
    {
        /// <summary>
        /// Static lookup of a dictionary of <see cref="AtomicElementBuilderMethod{TData}"/> instances
        /// for each valid version. 
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<Settings> Builders =
            new AtomicElementBuilderDictionary<Settings>(GetBuilders());

        /// <summary>
        /// Static lookup of a dictionary of <see cref="AtomicElementBuilderMethod{TData}"/> instances
        /// for each valid version. 
        /// </summary>
        private static Dictionary<int, AtomicElementBuilderMethod<Settings>> GetBuilders()
        {
            // Add one entry here per new format version, keeping the newest last, because
            // BuildElement treats the last entry as the fallback.
            return new Dictionary<int, AtomicElementBuilderMethod<Settings>>
                       {
                           {1, Build0001}
                       };
        }

        /// <summary>
        /// Builds an <see cref="XElement"/> instance named <paramref name="name"/> from a 
        /// <paramref name="data"/> instance of type <see cref="Settings"/>. 
        /// </summary>
        public static XElement BuildElement(XName name, Settings data, int version)
        {
            // An unknown version falls back to the last entry in the builder table, so a request
            // for version 7 with only version 1 defined writes version 1. The attribute records
            // the version actually used, not the one requested.
            var mappedVersion = (Builders.ContainsKey(version)) ? version : Builders.Last().Key;
            var versionAttribute = new XAttribute(SettingsXmlConstants.Version,
                                                  mappedVersion);

            // Same mapped key as the attribute, so the element body always matches its declared
            // version.
            var builder = Builders[mappedVersion];

            // build the new element

            return new XElement(name,
                                new object[]
                                    {
                                        versionAttribute,
                                        builder(data)
                                    });
        }

        #region Version 1

        /// <summary>
        /// Serialize a data object into a series of XML elements.
        /// </summary>
        private static IEnumerable<XElement> Build0001(Settings data)
        {
            // Writes every serializable property of the settings as version 1 elements.
            return AtomicBuilder.BuildPropertyElements(data, 1, null);
        }

        #endregion
    }
}
