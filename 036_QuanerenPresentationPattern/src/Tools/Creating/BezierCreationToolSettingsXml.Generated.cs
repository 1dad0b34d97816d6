/*
 * Maps BezierCreationToolSettings to and from LINQ to XML through the Atomic serialization
 * helpers. ElementBuilder and ObjectBuilder each own a static table from version to builder
 * method, created once at class initialization. BuildElement and BuildObject pass that table and
 * the caller's version to AtomicBuilder or AtomicReader. The registered version-1 methods request
 * property elements or an object with the version fixed at 1. Constants.V0001 holds two element
 * names.
 */
using System;
using System.Collections.Generic;
    using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public static partial class BezierCreationToolSettingsXml
    {
        public static partial class ElementBuilder
        {
            private static Dictionary<Int32, AtomicElementBuilderMethod<BezierCreationToolSettings>> GetBuilders()
            {
                // The table is keyed by version. Add in the initializer rejects a repeated key,
                // and the error would surface as a type initialization failure.
                return new Dictionary<Int32, AtomicElementBuilderMethod<BezierCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static XElement BuildElement(XName name, BezierCreationToolSettings data, Int32 version)
            {
                return AtomicBuilder.BuildElement<BezierCreationToolSettings>(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(BezierCreationToolSettings data)
            {
                // Returns whatever sequence AtomicBuilder produces for version 1. Nothing in this
                // method filters or reorders the elements.
                return AtomicBuilder.BuildPropertyElements<BezierCreationToolSettings>(data, 1);
            }

            private static readonly AtomicElementBuilderDictionary<BezierCreationToolSettings> Builders = new AtomicElementBuilderDictionary<BezierCreationToolSettings>(GetBuilders());
        }
        public static partial class ObjectBuilder
        {
            private static Dictionary<Int32, AtomicObjectBuilderMethod<BezierCreationToolSettings>> GetBuilders()
            {
                return new Dictionary<Int32, AtomicObjectBuilderMethod<BezierCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static BezierCreationToolSettings BuildObject(XElement element, Int32 version, Func<BezierCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // errorRecord is passed on as given, together with the version table.
                return AtomicReader.BuildObject<BezierCreationToolSettings>(Builders, element, version, errorRecord);
            }

            private static BezierCreationToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<BezierCreationToolSettings>(element, 1, errorRecord);
            }

            private static readonly AtomicObjectBuilderDictionary<BezierCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<BezierCreationToolSettings>(GetBuilders());
        }


        public static partial class Constants
        {
            public static partial class V0001
            {
                /// <summary>
                /// This has the same text as the CoordinateMode name in
                /// LineCreationToolSettingsXml. XName atomizes names, so both fields hold the same
                /// instance.
                /// </summary>
                public static readonly XName CoordinateMode = XName.Get("CoordinateMode");
                public static readonly XName IsEndingCreationOnClosedElement = XName.Get("IsEndingCreationOnClosedElement");
            }
        }
    }
}
