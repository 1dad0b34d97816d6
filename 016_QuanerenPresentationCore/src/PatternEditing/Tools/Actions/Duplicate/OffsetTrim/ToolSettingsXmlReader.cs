/*
 * Reads the OffsetTrim ToolSettings back from XML by format version. BuildObject passes a
 * version-to-method table to AtomicReader, which picks the reader for the element's version and
 * logs problems in errorRecord. Only version 1 is registered, and it reads the object's version-1
 * properties.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Serialization;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim
{
    public static class ToolSettingsXmlReader
    {
        #region Reader

        /// <summary>
        /// Built once when the class is first used; each new format version needs a matching entry
        /// here and in the builder.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());
        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 },

            };
        }

        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Reads the object's properties as the version-1 element set, sending any problems to
            // errorRecord.
            return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
        }

        #endregion
    }
}
