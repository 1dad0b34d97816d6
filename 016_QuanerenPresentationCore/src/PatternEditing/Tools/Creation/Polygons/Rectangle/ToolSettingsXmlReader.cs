/*
 * Reads rectangle tool settings from an XML element. The given version is looked up in a
 * version-keyed table, and the matching entry builds the object. Only version 1 is registered; it
 * reads the properties as version-1 elements and passes the error record along.
 */
using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle
{
    public static class ToolSettingsXmlReader
    {

        #region Public Methods

        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        #endregion Public Methods

        #region Private Methods

        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 },
            };
        }

        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Reads the properties that the static element descriptors of ToolSettings declare for
            // version 1.
            return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
        }

        #endregion Private Methods

        #region Private Fields

        /// <summary>
        /// Created once, on first use of the class, from the table that GetBuilders returns.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());
        #endregion Private Fields

    }

}
