/*
 * Converts SelectorSettings to and from XML through the shared atomic serialization helpers. Both
 * the builder and the reader keep a table that maps a format version to a method, and version 1 is
 * the only entry in either. BuildElement and BuildObject pass that table to the generic helpers,
 * which choose the method by the given version.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    using Quaneren.Core.Serialization;

    #region SelectorSettingsXmlBuilder

    public static class SelectorSettingsXmlBuilder
    {
        /// <summary>
        /// Built once from GetBuilders when the class is first used.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<SelectorSettings> Builders =
            new AtomicElementBuilderDictionary<SelectorSettings>(GetBuilders());

        private static Dictionary<int, AtomicElementBuilderMethod<SelectorSettings>> GetBuilders()
        {
            // Supporting a new format version means adding an entry here and a matching one in the
            // reader.
            return new Dictionary<int, AtomicElementBuilderMethod<SelectorSettings>>
            {
                { 1, Build0001 },
            };
        }

        public static XElement BuildElement(XName name, SelectorSettings data, int version) =>
            AtomicBuilder.BuildElement(Builders, name, data, version);

        /// <summary>
        /// Writes the settings' property elements with version 1; the null third argument is passed
        /// through unchanged.
        /// </summary>
        private static IEnumerable<XElement> Build0001(SelectorSettings data) =>
            AtomicBuilder.BuildPropertyElements(data, 1, null);
    }

    #endregion

    #region SelectorSettingsXmlReader

    public static class SelectorSettingsXmlReader
    {
        /// <summary>
        /// Version table for reading, mirroring the builder's.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<SelectorSettings> Builders =
            new AtomicObjectBuilderDictionary<SelectorSettings>(GetBuilders());

        private static Dictionary<int, AtomicObjectBuilderMethod<SelectorSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<SelectorSettings>>
            {
                { 1, Build0001 },
            };
        }

        /// <summary>
        /// Dispatches by version through Builders; defaultValueFunction is not passed on.
        /// </summary>
        public static SelectorSettings BuildObject(XElement element, int version, Func<SelectorSettings> defaultValueFunction, AtomicErrorRecord errorRecord) =>
            AtomicReader.BuildObject(Builders, element, version, errorRecord);

        /// <summary>
        /// Reads the settings' properties from the element with version 1 and reports problems to
        /// errorRecord.
        /// </summary>
        private static SelectorSettings Build0001(XElement element, AtomicErrorRecord errorRecord) =>
            AtomicReader.BuildObject<SelectorSettings>(element, 1, errorRecord);
    }

    #endregion
}
