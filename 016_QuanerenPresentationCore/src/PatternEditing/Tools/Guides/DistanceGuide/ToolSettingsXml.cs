/*
 * Converts the distance guide's ToolSettings to and from XML by format version.
 * ToolSettingsXmlBuilder and ToolSettingsXmlReader each hold a static table that maps a version
 * number to a method. The table is built once, when the class is first used, and is passed with
 * the requested version to AtomicBuilder or AtomicReader. Version 1 is the only version
 * registered, and its methods convert the settings property by property at that version.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.DistanceGuide
{
    public static class ToolSettingsXmlBuilder
    {
        /// <summary>
        /// Keys are format version numbers, so a new format needs an entry here and a matching
        /// method in both the builder and the reader.
        /// </summary>
        private static Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicElementBuilderMethod<ToolSettings>> { { 1, Build0001 } };
        }

        public static XElement BuildElement(XName name, ToolSettings data, int version)
        {
            return AtomicBuilder.BuildElement(_builders, name, data, version);
        }

        private static IEnumerable<XElement> Build0001(ToolSettings data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }

        private static readonly AtomicElementBuilderDictionary<ToolSettings> _builders =
            new AtomicElementBuilderDictionary<ToolSettings>(GetBuilders());
    }

    public static class ToolSettingsXmlReader
    {
        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> { { 1, Build0001 } };
        }

        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(_builders, element, version, errorRecord);
        }

        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
        }

        private static readonly AtomicObjectBuilderDictionary<ToolSettings> _builders =
            new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());
    }
}
