/*
 * Converts ProjectSettings to XML and back, each direction through a table of builder methods
 * keyed by format version. Both tables hold only version 1. Each version 1 builder hands the whole
 * object to the generic property-based writer or reader in Quaneren.Core.Serialization. The public
 * entry points receive the version and let the shared serializer pick the matching method from the
 * table.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Quaneren.Core.Serialization;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// Reads and writes ProjectSettings as XML, with one builder per format version in each direction.
    /// </summary>
    public static class ProjectSettingsXml
    {
        /// <summary>
        /// Writing direction: settings object to XElement.
        /// </summary>
        public static class ElementBuilder
        {
            /// <summary>
            /// Built once, from GetBuilders, when ElementBuilder is first used, so the table is
            /// shared by every call.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<ProjectSettings> Builders =
                new AtomicElementBuilderDictionary<ProjectSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<ProjectSettings>> GetBuilders()
            {
                // To support a new format version, add a Build000N method under its number here
                // and a matching reader under the same number in ObjectBuilder.
                return new Dictionary<int, AtomicElementBuilderMethod<ProjectSettings>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// The shared AtomicBuilder looks up the method registered under version, then uses
            /// name as the name of the returned element.
            /// </summary>
            public static XElement BuildElement(XName name, ProjectSettings data, int version)
            {
                return Quaneren.Core.Serialization.AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Version 1 writes the settings' properties as child elements through the generic
            /// property writer, passing the version number along.
            /// </summary>
            private static IEnumerable<XElement> Build0001(ProjectSettings data)
            {
                return Quaneren.Core.Serialization.AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        /// <summary>
        /// Reading direction: XElement to settings object.
        /// </summary>
        public static class ObjectBuilder
        {
            private static readonly AtomicObjectBuilderDictionary<ProjectSettings> Builders =
                new AtomicObjectBuilderDictionary<ProjectSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<ProjectSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<ProjectSettings>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// The shared AtomicReader picks the reader registered under version, and errorRecord,
            /// when given, is passed along to it.
            /// </summary>
            public static ProjectSettings BuildObject(XElement element, int version, Func<ProjectSettings> defaultValueFunction = null, AtomicErrorRecord errorRecord = null)
            {
                return Quaneren.Core.Serialization.AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Version 1 rebuilds ProjectSettings from the element's children through the generic
            /// reader.
            /// </summary>
            private static ProjectSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return Quaneren.Core.Serialization.AtomicReader.BuildObject<ProjectSettings>(element, 1, errorRecord);
            }
        }

        public static class Constants
        {
            /// <summary>
            /// Element names for version 1, fixed because saved files carry them.
            /// </summary>
            public static class V0001
            {
                public static readonly XName PatternDuplicateDeltaSettings = XName.Get("PatternDuplicateDeltaSettings");
                public static readonly XName PatternArraySettings = XName.Get("PatternArraySettings");
                public static readonly XName ScalePatternsSettings = XName.Get("ScalePatternsSettings");
                public static readonly XName BoxPatternSettings = XName.Get("BoxPatternSettings");
                public static readonly XName NestSettings = XName.Get("NestSettings");
                public static readonly XName ForgeSettings = XName.Get("ForgeSettings");
                public static readonly XName AutonestSettings = XName.Get("AutonestSettings");
                public static readonly XName DigitizePatternSettings = XName.Get("DigitizePatternSettings");
                public static readonly XName PatternFillColorPresets = XName.Get("PatternFillColorPresets");
                public static readonly XName SetGradeColorAutomatically = XName.Get("SetGradeColorAutomatically");
                public static readonly XName SetGroupColorAutomatically = XName.Get("SetGroupColorAutomatically");
                public static readonly XName AutoActivateToolWindows = XName.Get("AutoActivateToolWindows");
                public static readonly XName DefaultGroups = XName.Get("DefaultGroups");
            }
        }
    }
}
