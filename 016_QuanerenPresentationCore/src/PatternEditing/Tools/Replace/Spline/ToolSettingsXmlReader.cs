/*
 * Reads ToolSettings back from XML. A builder is chosen per format version through AtomicReader,
 * and an AtomicErrorRecord is passed along for problems found while reading.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using static Quaneren.Core.Serialization.AtomicBuilder;
using static Quaneren.Core.Serialization.AtomicReader;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Spline
{
    public static class ToolSettingsXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders =
            new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        /// <summary>
        /// Only version 1 is registered, mirroring ToolSettingsXmlBuilder's table.
        /// </summary>
        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 }
            };
        }

        public static ToolSettings BuildObject(
            XElement element,
            int version,
            Func<ToolSettings> defaultValueFunction,
            AtomicErrorRecord errorRecord)
        {
            // The version selects the entry from Builders, and the work is delegated to
            // AtomicReader.BuildObject.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Version 1 reading is delegated entirely to AtomicReader's generic BuildObject for
            // ToolSettings.
            return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
        }
    }
}
