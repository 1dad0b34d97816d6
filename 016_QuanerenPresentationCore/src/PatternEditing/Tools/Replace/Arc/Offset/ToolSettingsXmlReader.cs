/*
 * Reads Arc Offset ToolSettings from XML, mirroring ToolSettingsXmlBuilder. A dictionary keyed by
 * format version maps each version to a reader method, and BuildObject hands the element, the
 * version and the error record to AtomicReader. Only version 1 is registered; it rebuilds the
 * object from format-1 elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Offset {
    public static class ToolSettingsXmlReader {
        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders() {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
            {
                { 1, Build0001}
            };
        }

        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction,
            AtomicErrorRecord errorRecord) {
            return AtomicReader.BuildObject<ToolSettings>(Builders, element, version, errorRecord);
        }

        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord) {
            // ToolSettings
            return AtomicReader.BuildObject<ToolSettings>(element, 1,
                errorRecord);
        }

        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders =
            new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());
    }
}
