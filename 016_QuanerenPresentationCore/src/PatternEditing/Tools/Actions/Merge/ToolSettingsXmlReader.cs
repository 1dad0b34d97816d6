/*
 * Rebuilds a merge ToolSettings object from an XElement. BuildObject dispatches on the stored
 * format version to a table whose only entry is version 1, where AtomicReader creates the object,
 * fills its properties and records any read problems in the supplied error record.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Merge
{
    public static class ToolSettingsXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders =
            new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 }
            };
        }

        public static ToolSettings BuildObject(XElement element, int version,
            Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        /// <summary>
        /// Passes version 1 explicitly so AtomicReader reads the element layout declared for that
        /// version.
        /// </summary>
        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
        }
    }
}
