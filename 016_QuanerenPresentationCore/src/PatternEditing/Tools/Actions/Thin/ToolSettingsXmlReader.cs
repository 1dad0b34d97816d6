/*
 * Rebuilds ToolSettings from XML for a given format version. BuildObject passes the element and
 * version to AtomicReader together with a table that holds only version 1. That version's method
 * reads the settings' version-1 elements and reports problems into the supplied AtomicErrorRecord.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Thin
{
    public static class ToolSettingsXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders =
            new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        /// <summary>
        /// A new format version needs its own entry in this table and a matching one in
        /// ToolSettingsXmlBuilder's table.
        /// </summary>
        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
            => new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
               {
                   {1, Build0001}
               };
        
        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction,
                                               AtomicErrorRecord errorRecord) =>
            AtomicReader.BuildObject(Builders, element, version, errorRecord);

        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord) =>
            AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
    }
}
