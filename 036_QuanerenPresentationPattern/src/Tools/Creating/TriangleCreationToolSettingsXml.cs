using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Serialization of the <see cref="TriangleCreationToolSettings"/>.
    /// </summary>
    public static class TriangleCreationToolSettingsXml
    {
        /// <summary>
        /// Element builder for <see cref="TriangleCreationToolSettings"/>.
        /// </summary>
        public static class ElementBuilder
        {
            /// <summary>
            /// Builders for elements from <see cref="TriangleCreationToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for elements.</returns>
            private static Dictionary<int, AtomicElementBuilderMethod<TriangleCreationToolSettings>> GetBuilders()
            {
                // Each entry pairs a version with its writer. The table holds only version 1, so
                // any other requested version fails in BuildElement.
                return new Dictionary<int, AtomicElementBuilderMethod<TriangleCreationToolSettings>>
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
            public static XElement BuildElement(XName name, TriangleCreationToolSettings data, int version)
            {
                // The version selects the builder from Builders. A version not registered in
                // GetBuilders throws ArgumentException, as documented above.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds element with the specified data.
            /// </summary>
            /// <param name="data">Element data.</param>
            /// <returns>Built element.</returns>
            private static IEnumerable<XElement> Build0001(TriangleCreationToolSettings data)
            {
                // Writes with version 1. The number must stay equal to this method's key and to
                // the version read back by ObjectBuilder.Build0001.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }

            /// <summary>
            /// Dictionary of elements builders for each supported version.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<TriangleCreationToolSettings> Builders =
                new AtomicElementBuilderDictionary<TriangleCreationToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Object builder for <see cref="TriangleCreationToolSettings"/>.
        /// </summary>
        public static class ObjectBuilder
        {
            /// <summary>
            /// Builders from objects from <see cref="TriangleCreationToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for objects.</returns>
            private static Dictionary<int, AtomicObjectBuilderMethod<TriangleCreationToolSettings>> GetBuilders()
            {
                // Must list the same versions as the element builder. Otherwise a saved version
                // would have no reader, or a reader would exist for a layout that is never
                // written.
                return new Dictionary<int, AtomicObjectBuilderMethod<TriangleCreationToolSettings>>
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
            public static TriangleCreationToolSettings BuildObject(
                XElement                            element,
                int                                 version,
                Func<TriangleCreationToolSettings>  defaultValueFunction,
                AtomicErrorRecord                   errorRecord)
            {
                // defaultValueFunction is accepted for the common signature but is not forwarded.
                // An unregistered version throws ArgumentException.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds object with the specified data.
            /// </summary>
            /// <param name="element">Element from which to build.</param>
            /// <param name="errorRecord">Error record.</param>
            /// <returns>Built object.</returns>
            private static TriangleCreationToolSettings Build0001(
                XElement          element,
                AtomicErrorRecord errorRecord)
            {
                // Reads with version 1. Keep this in line with the dictionary key and with the
                // version the element builder wrote.
                return AtomicReader.BuildObject
                <TriangleCreationToolSettings>(element, 1, errorRecord);
            }

            /// <summary>
            /// Dictionary of objects builders for each supported version.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<TriangleCreationToolSettings> Builders =
                new AtomicObjectBuilderDictionary<TriangleCreationToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Constants for the <see cref="TriangleCreationToolSettings"/>.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Constants of the version 0001.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// Length of the triangle's base side.
                /// </summary>
                public static readonly XName BaseSideLength = XName.Get(nameof(BaseSideLength));

                /// <summary>
                /// Distance between the start point and the intersection with the start point's side.
                /// </summary>
                public static readonly XName DistanceFromStart = XName.Get(nameof(DistanceFromStart));

                /// <summary>
                /// Distance between the end point and the intersection with the end point's side.
                /// </summary>
                public static readonly XName DistanceFromEnd = XName.Get(nameof(DistanceFromEnd));

                /// <summary>
                /// Whether a line passing through the triangle's base is included when creating the triangle.
                /// </summary>
                public static readonly XName IsBaseSideIncluded = XName.Get(nameof(IsBaseSideIncluded));

                /// <summary>
                /// Whether the triangle is created as a line with two points or a thin spline.
                /// </summary>
                public static readonly XName IsCreatingLineElements = XName.Get(nameof(IsCreatingLineElements));

                /// <summary>
                /// Whether elements, which are snapped to during the creation process, are added as references to the last selection.
                /// </summary>
                public static readonly XName IsChangingSelectedToReference = XName.Get(nameof(IsChangingSelectedToReference));
            }
        }
    }
}
