/*
 * Reads ToolSettings back from XML, mirroring the builder. A static dictionary maps version
 * numbers to object-building methods, and BuildObject hands it, the element, the version and the
 * error record to AtomicReader. Version 1 is the only entry; its method asks AtomicReader to build
 * a ToolSettings from the element at version 1, recording problems in errorRecord.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Text
{
    public static class ToolSettingsXmlReader
    {
        #region Fields

        #region private members

        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders = new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        #endregion

        #endregion

        #region Methods

        #region private methods

        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
        {
            return new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>>
            {
                {1, Build0001}
            };
        }

        #endregion
        #region public methods

        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        #region private methods

        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
        }

        #endregion
        #endregion
        #endregion
    }
}
