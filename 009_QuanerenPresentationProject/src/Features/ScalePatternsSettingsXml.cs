/*
 * Converts ScalePatternsSettings to and from XML with the same version-keyed scheme. Each
 * direction keeps a static dictionary whose only entry is version 1, and the per-property work is
 * handed to AtomicBuilder or AtomicReader. The V0001 constants name the factor and the two scaling
 * switches.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Project.Features
{
    public static class ScalePatternsSettingsXml
    {
        #region Static classes

        public static class ElementBuilder
        {
            #region Builders
            /// <summary>
            /// Created once, when the class is first used, from the single-entry map below.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<ScalePatternsSettings> Builders = new AtomicElementBuilderDictionary<ScalePatternsSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<ScalePatternsSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<ScalePatternsSettings>>
                {
                    { 1, Build0001 }
                };
            }
            #endregion

            public static XElement BuildElement(XName name, ScalePatternsSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Registered under key 1 and passes that same version to the property-element builder.
            /// </summary>
            private static IEnumerable<XElement> Build0001(ScalePatternsSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        public static class ObjectBuilder
        {
            #region Builders
            private static readonly AtomicObjectBuilderDictionary<ScalePatternsSettings> Builders = new AtomicObjectBuilderDictionary<ScalePatternsSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<ScalePatternsSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<ScalePatternsSettings>>
                {
                    { 1, Build0001 }
                };
            }
            #endregion

            #region General
            /// <summary>
            /// Looks up the builder for version in the table built by GetBuilders and lets
            /// AtomicReader run it with the error record.
            /// </summary>
            public static ScalePatternsSettings BuildObject(XElement element, int version,
                Func<ScalePatternsSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }
            #endregion

            private static ScalePatternsSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads with version 1, the same key this method is registered under in
                // GetBuilders.
                return AtomicReader.BuildObject<ScalePatternsSettings>(element, 1, errorRecord);
            }
        }

        #endregion

        #region Constants
        public static class Constants
        {
            #region Version 0001
            public static class V0001
            {
                /// <summary>
                /// Local names without a namespace, created with XName.Get.
                /// </summary>
                public static readonly XName Factor
                    = XName.Get("Factor");

                public static readonly XName ScaleDynamicEntities
                    = XName.Get("ScaleDynamicEntities");

                public static readonly XName ScalePatternLocations
                    = XName.Get("ScalePatternLocations");
            }
            #endregion

        }
        #endregion
    }
}
