/*
 * Reads Offset tool settings back from XML and mirrors the builder. A version-keyed table of
 * reader methods goes to AtomicReader, which picks the entry for the stored version and notes
 * problems in the error record.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Offset
{
    public static class ToolSettingsXmlReader
    {
        #region Builders

        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
               {
                  { 1, Build0001 },
               };
        }

        #endregion

        #region Public Builder Methods

        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Version 1 reads the element's properties through the generic AtomicReader path,
            // passing null as the last argument just as the builder's Build0001 does.
            return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord, null);
        }

        #endregion
    }
}
