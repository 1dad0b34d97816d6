using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.CadShotVision.Settings
{
    internal static class SettingsXmlReader
    {
        /// <summary>
        /// Static lookup of a dictionary of <see cref="AtomicObjectBuilderMethod{TData}"/> instances
        /// for each valid version. 
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<Settings> Builders = 
            new AtomicObjectBuilderDictionary<Settings>(GetBuilders());

        /// <summary>
        /// Static lookup of a dictionary of <see cref="AtomicObjectBuilderMethod{TData}"/> instances
        /// for each valid version. 
        /// </summary>
        private static Dictionary<int, AtomicObjectBuilderMethod<Settings>> GetBuilders()
        {
            // Must keep an entry for every version ever written, or older saved settings cannot be
            // read back.
            return new Dictionary<int, AtomicObjectBuilderMethod<Settings>>
                       {
                           {1, Build0001}
                       };
        }

        /// <summary>
        /// Builds the data object associated with <paramref name="element"/>, which is of specified
        /// version <paramref name="version"/>.
        /// </summary>
        public static Settings BuildObject(XElement element, int version, AtomicErrorRecord errorRecord)
        {
            // Version dispatch and error reporting are delegated to the shared reader; problems
            // are collected in errorRecord rather than thrown from here.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        #region Version 1

        /// <summary>
        /// Rebuild a file settings object from XML.
        /// </summary>
        private static Settings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Rebuilds the settings from version 1 property elements.
            return AtomicReader.BuildObject<Settings>(element, 1, errorRecord);
        }

        #endregion
    }
}
