/*
 * Reads and writes RevolverSettings as XML, organised by format version. Constants.V0001 holds the
 * version-1 element names. Through nameof, each name is the same as its own field name in V0001,
 * so renaming a field changes the element name written and expected. Reader and Builder each keep
 * a static dictionary from version number to a method. Only version 1 is registered in each
 * dictionary. The version-1 methods hand the work to the generic AtomicReader and AtomicBuilder
 * routines with version 1 and a null final argument.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Plugin.Revolver.Settings
{
    public static class RevolverSettingsXml
    {
        internal static class Constants
        {
            public static class V0001
            {
                public static readonly XName MainWindowLocation = XName.Get(nameof(MainWindowLocation));
                public static readonly XName MainWindowSize = XName.Get(nameof(MainWindowSize));
                public static readonly XName MainWindowMaximized = XName.Get(nameof(MainWindowMaximized));
                public static readonly XName GoreCount = XName.Get(nameof(GoreCount));
                public static readonly XName ShowWireFrameOnly = XName.Get(nameof(ShowWireFrameOnly));
                public static readonly XName WireframeColor = XName.Get(nameof(WireframeColor));
                public static readonly XName SurfaceColor = XName.Get(nameof(SurfaceColor));
            }
        }
        public static class Reader
        {
            /// <summary>
            /// Built once, when the type is initialized, from the dictionary that GetBuilders
            /// returns.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<RevolverSettings> Builders = new AtomicObjectBuilderDictionary<RevolverSettings>(GetBuilders());
            private static Dictionary<int, AtomicObjectBuilderMethod<RevolverSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<RevolverSettings>>
                {
                    {1, Build0001}
                };
            }

            /// <summary>
            /// The caller's version number selects the method through the Builders dictionary.
            /// Reading a new format version needs a new entry in GetBuilders.
            /// </summary>
            public static RevolverSettings BuildObject(XElement element, int version, Func<RevolverSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Passes the whole element to the generic reader as a version-1 RevolverSettings.
            /// </summary>
            private static RevolverSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<RevolverSettings>(element, 1, errorRecord, null);
            }
        }

        public static class Builder
        {
            /// <summary>
            /// Mirrors the reader side: a static dictionary from version number to the method that
            /// writes that version.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<RevolverSettings> Builders = new AtomicElementBuilderDictionary<RevolverSettings>(GetBuilders());
            private static Dictionary<int, AtomicElementBuilderMethod<RevolverSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<RevolverSettings>>
                {
                    {1, Build0001}
                };
            }
            /// <summary>
            /// Writes the settings under the given element name, using the method registered for
            /// the requested version.
            /// </summary>
            public static XElement BuildElement(XName name, RevolverSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Produces the child elements for the properties of a version-1 RevolverSettings
            /// through the generic builder.
            /// </summary>
            private static IEnumerable<XElement> Build0001(RevolverSettings data)
            {
                return AtomicBuilder.BuildPropertyElements<RevolverSettings>(data, 1, null);
            }
        }
    }
}
