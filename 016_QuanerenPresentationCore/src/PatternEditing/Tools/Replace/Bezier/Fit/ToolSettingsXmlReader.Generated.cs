/*
 * Reads ToolSettings back from XML as the counterpart of the builder. BuildObject selects a reader
 * by format version, with only version 1 registered, and problems go to the supplied error record.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fit;

public static class ToolSettingsXmlReader
{
    private static readonly AtomicObjectBuilderDictionary<ToolSettings> Builders = new(GetBuilders());

    private static Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> GetBuilders()
    {
        Dictionary<int, AtomicObjectBuilderMethod<ToolSettings>> builders = new()
        {
            { 1, Build0001 }
        };

        return builders;
    }

    public static ToolSettings BuildObject(XElement element, int version, Func<ToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
    {
        return AtomicReader.BuildObject(Builders, element, version, errorRecord);
    }

    /// <summary>
    /// Version 1 rebuilds the settings through the generic AtomicReader using the version-1 element
    /// names.
    /// </summary>
    private static ToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
    {
        return AtomicReader.BuildObject<ToolSettings>(element, 1, errorRecord);
    }
}
