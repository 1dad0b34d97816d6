/*
 * The reverse of the builder: it rebuilds ToolSettings from an XML element. It hands a
 * version-keyed table of reader methods, the element, the version and an error record to
 * AtomicReader. Only version 1 is registered.
 */
using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Length
{
    public static class ToolSettingsXmlReader
    {
        /// <summary>
        /// Filled once from GetBuilders when the class is first used; every readable version needs
        /// an entry there.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        #region Static block
        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 },
            };
        }
        #endregion

        /// <summary>
        /// Passes the element, the version and the error record, together with the version table,
        /// to AtomicReader.BuildObject.
        /// </summary>
        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        #region V0001
        /// <summary>
        /// Lets AtomicReader's generic object reader fill a ToolSettings from the element at
        /// version 1, passing the error record along.
        /// </summary>
        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
        }
        #endregion
    }
}
