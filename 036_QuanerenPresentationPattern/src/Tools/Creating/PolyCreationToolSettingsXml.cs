using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Serialization of the <see cref="PolyCreationToolSettings"/>.
    /// </summary>
    public static class PolyCreationToolSettingsXml
    {
        /// <summary>
        /// Element builder for <see cref="PolyCreationToolSettings"/>.
        /// </summary>
        public static class ElementBuilder
        {
            /// <summary>
            /// Builders for elements from <see cref="PolyCreationToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for elements.</returns>
            private static Dictionary<int, AtomicElementBuilderMethod<PolyCreationToolSettings>> GetBuilders()
            {
                // Version 1 maps to its writer. Add new versions as extra entries so that version
                // 1 requests stay valid.
                return new Dictionary<int, AtomicElementBuilderMethod<PolyCreationToolSettings>>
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
            public static XElement BuildElement(XName name, PolyCreationToolSettings data, int version)
            {
                // An unregistered version throws ArgumentException when it is looked up in
                // Builders, so every version a caller passes must be registered in GetBuilders.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds element with the specified data.
            /// </summary>
            /// <param name="data">Element data.</param>
            /// <returns>Built element.</returns>
            private static IEnumerable<XElement> Build0001(PolyCreationToolSettings data)
            {
                // The version literal must match this method's key and the version the reader
                // expects. Update all three together when a version is added.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }

            /// <summary>
            /// Dictionary of elements builders for each supported version.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<PolyCreationToolSettings> Builders =
                new AtomicElementBuilderDictionary<PolyCreationToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Object builder for <see cref="PolyCreationToolSettings"/>.
        /// </summary>
        public static class ObjectBuilder
        {
            /// <summary>
            /// Builders from objects from <see cref="PolyCreationToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for objects.</returns>
            private static Dictionary<int, AtomicObjectBuilderMethod<PolyCreationToolSettings>> GetBuilders()
            {
                // The reader keys must mirror the writer keys. A version missing on one side
                // breaks saving or loading for that version.
                return new Dictionary<int, AtomicObjectBuilderMethod<PolyCreationToolSettings>>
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
            public static PolyCreationToolSettings BuildObject(
                XElement                          element,
                int                               version,
                Func<PolyCreationToolSettings>    defaultValueFunction,
                AtomicErrorRecord                 errorRecord)
            {
                // Only element, version and errorRecord are forwarded. defaultValueFunction is
                // unused in this call, and an unknown version throws ArgumentException.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds object with the specified data.
            /// </summary>
            /// <param name="element">Element from which to build.</param>
            /// <param name="errorRecord">Error record.</param>
            /// <returns>Built object.</returns>
            private static PolyCreationToolSettings Build0001(
                XElement          element,
                AtomicErrorRecord errorRecord)
            {
                // Uses version 1, which must equal both this method's dictionary key and the
                // version used when the element was written.
                return AtomicReader.BuildObject
                <PolyCreationToolSettings>(element, 1, errorRecord);
            }

            /// <summary>
            /// Dictionary of objects builders for each supported version.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<PolyCreationToolSettings> Builders =
                new AtomicObjectBuilderDictionary<PolyCreationToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Constants for the <see cref="PolyCreationToolSettings"/>.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Constants of the version 0001.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// Coordinate mode for building the poly.
                /// </summary>
                public static readonly XName CoordinateMode = XName.Get(nameof(CoordinateMode));

                /// <summary>
                /// Whether the tool sets point creation or edition mode.
                /// </summary>
                public static readonly XName IsCreatingLineElements = XName.Get(nameof(IsCreatingLineElements));

                /// <summary>
                /// Whether the tool ends the element creation by selecting a shiv or a boomerang.
                /// </summary>
                public static readonly XName IsEndingCreationOnClosedElement = XName.Get(nameof(IsEndingCreationOnClosedElement));
            }
        }
    }
}
