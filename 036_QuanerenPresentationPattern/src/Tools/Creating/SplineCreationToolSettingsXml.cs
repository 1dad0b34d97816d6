using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Serialization of the <see cref="SplineCreationToolSettings"/>.
    /// </summary>
    public static class SplineCreationToolSettingsXml
    {
        /// <summary>
        /// Element builder for <see cref="SplineCreationToolSettings"/>.
        /// </summary>
        public static class ElementBuilder
        {
            /// <summary>
            /// Builders for elements from <see cref="SplineCreationToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for elements.</returns>
            private static Dictionary<int, AtomicElementBuilderMethod<SplineCreationToolSettings>> GetBuilders()
            {
                // Only version 1 is registered. A new version needs its own entry, and this entry
                // stays as it is so existing version 1 requests keep working.
                return new Dictionary<int, AtomicElementBuilderMethod<SplineCreationToolSettings>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// Builds element with the specified data.
            /// </summary>
            /// <param name="name">Element name.</param>
            /// <param name="data">Element data.</param>
            /// <param name="version">Serialization version.</param>
            /// <returns>Built element.</returns>
            /// <exception cref="ArgumentException">Thrown when the specified version of user settings is not supported.</exception>
            public static XElement BuildElement(XName name, SplineCreationToolSettings data, int version)
            {
                // Builders decides by version. Asking for a version with no entry throws
                // ArgumentException, so callers may only pass keys registered in GetBuilders.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds element with the specified data.
            /// </summary>
            /// <param name="data">Element data.</param>
            /// <returns>Built element.</returns>
            private static IEnumerable<XElement> Build0001(SplineCreationToolSettings data)
            {
                // The 1 here, the dictionary key and the reader's version must all match. A
                // mismatch would make the written layout disagree with the version under which it
                // is dispatched.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }

            /// <summary>
            /// Dictionary of elements builders for each supported version.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<SplineCreationToolSettings> Builders =
                new AtomicElementBuilderDictionary<SplineCreationToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Object builder for <see cref="SplineCreationToolSettings"/>.
        /// </summary>
        public static class ObjectBuilder
        {
            /// <summary>
            /// Builders from objects from <see cref="SplineCreationToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for objects.</returns>
            private static Dictionary<int, AtomicObjectBuilderMethod<SplineCreationToolSettings>> GetBuilders()
            {
                // Mirror of the element builder table. Every key added there needs a matching
                // reader here so the settings can be loaded again.
                return new Dictionary<int, AtomicObjectBuilderMethod<SplineCreationToolSettings>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// Builds object with the specified data.
            /// </summary>
            /// <param name="element">Element from which to build.</param>
            /// <param name="version">Serialization version.</param>
            /// <param name="defaultValueFunction">Function for getting default values.</param>
            /// <param name="errorRecord">Error record.</param>
            /// <returns>Built object.</returns>
            /// <exception cref="ArgumentException">Thrown when the specified version of user settings is not supported.</exception>
            public static SplineCreationToolSettings BuildObject(
                XElement                           element,
                int                                version,
                Func<SplineCreationToolSettings>   defaultValueFunction,
                AtomicErrorRecord                  errorRecord)
            {
                // The result depends on element, version and errorRecord only.
                // defaultValueFunction is not passed on, and an unsupported version throws
                // ArgumentException.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds object with the specified data.
            /// </summary>
            /// <param name="element">Element from which to build.</param>
            /// <param name="errorRecord">Error record.</param>
            /// <returns>Built object.</returns>
            private static SplineCreationToolSettings Build0001(
                XElement          element,
                AtomicErrorRecord errorRecord)
            {
                // Reads with version 1, matching both this method's key and the version used by
                // ElementBuilder.Build0001.
                return AtomicReader.BuildObject
                <SplineCreationToolSettings>(element, 1, errorRecord);
            }

            /// <summary>
            /// Dictionary of objects builders for each supported version.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<SplineCreationToolSettings> Builders =
                new AtomicObjectBuilderDictionary<SplineCreationToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Constants for the <see cref="SplineCreationToolSettings"/>.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Constants of the version 0001.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// Coordinate mode for building the spline.
                /// </summary>
                public static readonly XName CoordinateMode = XName.Get(nameof(CoordinateMode));

                /// <summary>
                /// Whether the tool ends the element creation by selecting a shiv or a boomerang.
                /// </summary>
                public static readonly XName IsEndingCreationOnClosedElement = XName.Get(nameof(IsEndingCreationOnClosedElement));
            }
        }
    }
}
