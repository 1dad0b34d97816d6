using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Array
{
    // NOTE: This is a generated file. You should not modify it.
    public static class ToolSettingsXmlReader
    {
        /// <summary>
        /// Gets the atomic object builders.
        /// </summary>
        private static AtomicObjectBuilderDictionary<ToolSettings> Builders { get; } = new AtomicObjectBuilderDictionary<ToolSettings>
        (
            GetBuilders()
        );

        /// <summary>
        /// Gets the atomic object builders for all versions.
        /// </summary>
        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            // Each key is a stored XML version mapped to the method that reads it.
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>()
            {
                { 1, Build0001 },
            };
        }

        /// <summary>
        /// Builds the object.
        /// </summary>
        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            // The defaultValueFunction argument is not forwarded. Handling of a missing element is
            // left to AtomicReader.
            return AtomicReader.BuildObject
            (
                Builders,
                element,
                version,
                errorRecord
            );
        }

        /// <summary>
        /// Builds the object (from XML version 1).
        /// </summary>
        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Values are read using the version 1 element declarations on ToolSettings.
            return AtomicReader.BuildObject<ToolSettings>
            (
                element,
                1,
                errorRecord,
                null
            );
        }
    }
}
