using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches
{
    /// <summary>
    /// Rebuilds a ToolSettings object from XML, mirroring the builder class. GetBuilders maps
    /// version 1 to Build0001, and BuildObject gives that table, the element, the version and the
    /// error record to AtomicReader, which gathers problems in the record.
    /// </summary>
    public static class ToolSettingsXmlReader
    {
        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
            => new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 },
            };

        /// <summary>
        /// Built once, when the type is first used; its keys should match the versions the builder
        /// class writes.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders
            = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        public static ToolSettings BuildObject(
            XElement element, int version,
            Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord
        ) =>
            AtomicReader.BuildObject(Builders, element, version, errorRecord);

        /// <summary>
        /// Version 1 reads the settings' properties with format version 1 and null as the last
        /// argument, matching Build0001 in the builder class.
        /// </summary>
        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord, null);
        }
    }
}
