/*
 * Reads ToolSettings back from XML by format version. A table maps version 1 to a method that
 * builds the object, and BuildObject passes that table, the element, the requested version and the
 * error record to AtomicReader.
 */
using Quaneren.Core;
using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.EvenlySpaced
{
    public static class ToolSettingsXmlReader
    {
        #region Fields

        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders =
            new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Keys are format version numbers; adding a version means adding an entry here and a Build
        /// method for it.
        /// </summary>
        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
            {
                { 1, Build0001 } // Version 0001
            };
        }

        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        #region 0001

        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
		{
			// Passes version 1 explicitly, matching the version 1 entries declared on the
			// ToolSettings descriptors.
			return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord); // Version 0001
        }

        #endregion

        #endregion
    }
}
