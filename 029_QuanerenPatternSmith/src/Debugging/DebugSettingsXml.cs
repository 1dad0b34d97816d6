/*
 * Converts DebugSettings to and from XML through two tables keyed by version number. Builder maps
 * version 1 to a method that emits property elements, and BuildElement passes that table to
 * AtomicBuilder along with the element name, data and requested version. Reader mirrors this:
 * version 1 maps to a method that reads the element, and BuildObject passes the table, element,
 * version and an error record to AtomicReader. Constants.V0001 holds two XName values for version
 * 1.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.PatternSmith.Debugging
{
    public static class DebugSettingsXml
    {
        public static class Builder
        {
            /// <summary>
            /// Created once, on first use of Builder, from the table that GetBuilders returns.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<DebugSettings> Builders =
                new AtomicElementBuilderDictionary<DebugSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<DebugSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<DebugSettings>>
                {
                    {1, Build0001}
                };
            }

            public static XElement BuildElement(XName name, DebugSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Version-1 writer: it defers to the generic property-element helper with the literal
            /// 1.
            /// </summary>
            private static IEnumerable<XElement> Build0001(DebugSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        public static class Reader
        {
            private static readonly AtomicObjectBuilderDictionary<DebugSettings> Builders =
                new AtomicObjectBuilderDictionary<DebugSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<DebugSettings>>
                GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<DebugSettings>>
                {
                    {1, Build0001}
                };
            }

            /// <summary>
            /// Hands the version table, element, version and errorRecord to AtomicReader.
            /// </summary>
            public static DebugSettings BuildObject(XElement element, int version, Func<DebugSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static DebugSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<DebugSettings>(element, 1, errorRecord);
            }
        }

        public static class Constants
        {
            public static class V0001
            {
                public static readonly XName ClearRecoveryFolder = XName.Get("ClearRecoveryFolder");
                public static readonly XName DisableCheckingForUpdates = XName.Get("DisableCheckingForUpdates");
            }
        }
    }
}
