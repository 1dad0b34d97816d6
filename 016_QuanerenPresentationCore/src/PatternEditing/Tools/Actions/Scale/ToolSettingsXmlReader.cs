/*
 * Reads ToolSettings back from XML by format version, mirroring ToolSettingsXmlBuilder.
 * GetBuilders maps versions to reader methods, and only version 1 is registered. BuildObject hands
 * the table, element, version and error record to AtomicReader.BuildObject. Build0001 reads a
 * ToolSettings from the element as version 1 and records problems in the error record.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Scale
{
    public static class ToolSettingsXmlReader
    {
        #region Builders

        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
            {
                [1] = Build0001,
            };
        }

        #endregion
        #region Build

        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction,
            AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        #endregion
        #region Version 1

        /// <summary>
        /// Reading problems go into errorRecord rather than stopping at this level.
        /// </summary>
        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
        }
        #endregion
    }
}
