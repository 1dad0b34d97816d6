/*
 * Reads ToolSettings back from XML, mirroring the builder's version table. BuildObject passes the
 * version-keyed reader dictionary to AtomicReader, which selects the method for the requested
 * version. Version 1 maps to Build0001, which reads the settings' properties at version 1 and
 * records any problems in the supplied error record.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Barcode
{
    public static class ToolSettingsXmlReader
    {
        private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders =
            new AtomicObjectBuilderDictionary<ToolSettings>(GetBuilders());

        private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders() => new Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> { { 1, Build0001 } };

        public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord) => AtomicReader.BuildObject(Builders, element, version, errorRecord);

        private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord) => AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
    }
}
