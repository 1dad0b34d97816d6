/*
 * Maps CreateBoxPatternSettings to and from XML through version-keyed builder tables.
 * ElementBuilder looks up the builder for the requested version and hands it to AtomicBuilder, and
 * ObjectBuilder does the reverse through AtomicReader. Version 1 is the only one registered, and
 * in both directions the per-property work is left to the Atomic helpers with that version number.
 * The V0001 constants name the XML elements for each setting in that version.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Serialization;
using System.Xml.Linq;

namespace Quaneren.Presentation.Project.Features
{
    public static class CreateBoxPatternSettingsXml
    {
        #region Static classes
        public static class ElementBuilder
        {
            #region Builders
            /// <summary>
            /// Built once from GetBuilders when the class is first used; adding a version means
            /// adding a key there and a matching BuildNNNN method.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<CreateBoxPatternSettings> Builders = new AtomicElementBuilderDictionary<CreateBoxPatternSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<CreateBoxPatternSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<CreateBoxPatternSettings>>
                {
                    { 1, Build0001 }
                };
            }
            #endregion

            /// <summary>
            /// Dispatches to the builder registered for version; with only key 1 in the table,
            /// version 1 routes to Build0001.
            /// </summary>
            public static XElement BuildElement(XName name, CreateBoxPatternSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Passes 1 as the version to the property-element builder, matching the key it is
            /// registered under.
            /// </summary>
            private static IEnumerable<XElement> Build0001(CreateBoxPatternSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        public static class ObjectBuilder
        {
            #region Builders
            private static readonly AtomicObjectBuilderDictionary<CreateBoxPatternSettings> Builders = new AtomicObjectBuilderDictionary<CreateBoxPatternSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<CreateBoxPatternSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<CreateBoxPatternSettings>>
                {
                    { 1, Build0001 }
                };
            }
            #endregion

            #region General
            /// <summary>
            /// When defaultValueFunction is null, a null element is not short-circuited and still
            /// goes to AtomicReader together with the builder table and version.
            /// </summary>
            public static CreateBoxPatternSettings BuildObject(XElement element, int version,
                Func<CreateBoxPatternSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // A missing element yields the default value; other failures are reported through
                // the error record.
                if (defaultValueFunction != null && element == null)
                {
                    return defaultValueFunction();
                }
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }
            #endregion

            /// <summary>
            /// Reads with version 1; the key in GetBuilders and the version passed here must agree.
            /// </summary>
            private static CreateBoxPatternSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<CreateBoxPatternSettings>(element, 1, errorRecord);
            }
        }
        #endregion

        #region Constants
        public static class Constants
        {
            #region Version 0001
            /// <summary>
            /// These are plain local names with no namespace, so XName.Get yields names that only
            /// match unqualified tags.
            /// </summary>
            public static class V0001
            {
                public static readonly XName PatternName
                    = XName.Get("PatternName");

                public static readonly XName Height
                    = XName.Get("Height");

                public static readonly XName Width
                    = XName.Get("Width");

                public static readonly XName Quota
                    = XName.Get("Quota");

                public static readonly XName PatternTool
                    = XName.Get("PatternTool");

                public static readonly XName RoundCorners
                    = XName.Get("RoundCorners");

                public static readonly XName CornerRadius
                    = XName.Get("CornerRadius");

                public static readonly XName CreateTextEntity
                    = XName.Get("CreateTextEntity");

                public static readonly XName TextHeight
                    = XName.Get("TextHeight");

                public static readonly XName TextTool
                    = XName.Get("TextTool");

                public static readonly XName AddSeam
                    = XName.Get("AddSeam");

                public static readonly XName SeamWidth
                    = XName.Get("SeamWidth");

                public static readonly XName SeamTool
                    = XName.Get("SeamTool");
            }
            #endregion
        }
        #endregion
    }
}
