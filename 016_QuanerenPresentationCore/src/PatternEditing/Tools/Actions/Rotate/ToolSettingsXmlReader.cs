/*
 * Reads rotate ToolSettings back from XML through a map from format version to reader method,
 * mirroring the XML builder. Only version 1 is registered, and it lets AtomicReader fill a
 * ToolSettings from the element, noting problems in the error record. The map is created once,
 * with the static field. Support for a new format needs a new BuildNNNN method and a matching
 * entry here.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Rotate
{
    public static class ToolSettingsXmlReader
    {
        // get a map of all temporary builders
        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            // Keys are format version numbers; a duplicate key makes Add throw during static
            // initialisation.
            Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> builders = new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>();

            builders.Add(1, Build0001);

            return builders;
        }
        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        // Build an object from an XML element
        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            // Passes the version-keyed map, element, version and error record to AtomicReader.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        // build version 1
        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
        }
    }
}
