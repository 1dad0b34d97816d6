using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    /// <summary>
    /// Serialization of the <see cref="LengthToolSettings"/>.
    /// </summary>
    public static class LengthToolSettingsXml
    {
        /// <summary>
        /// Element builder for <see cref="LengthToolSettings"/>.
        /// </summary>
        public static class ElementBuilder
        {
            /// <summary>
            /// Builders for elements from <see cref="LengthToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for elements.</returns>
            private static Dictionary<int, AtomicElementBuilderMethod<LengthToolSettings>> GetBuilders()
            {
                // There is one supported version, 1. A caller passing any other version to
                // BuildElement is rejected until a builder for it is registered here.
                return new Dictionary<int, AtomicElementBuilderMethod<LengthToolSettings>>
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
            public static XElement BuildElement(XName name, LengthToolSettings data, int version)
            {
                // Looks up the writer by version in Builders. As documented above, a version
                // without a registered builder throws ArgumentException instead of writing
                // anything.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds element with the specified data.
            /// </summary>
            /// <param name="data">Element data.</param>
            /// <returns>Built element.</returns>
            private static IEnumerable<XElement> Build0001(LengthToolSettings data)
            {
                // The literal version must match the dictionary key. A mismatch would write one
                // version's layout while the element is dispatched as another.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }

            /// <summary>
            /// Dictionary of elements builders for each supported version.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<LengthToolSettings> Builders =
                new AtomicElementBuilderDictionary<LengthToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Object builder for <see cref="LengthToolSettings"/>.
        /// </summary>
        public static class ObjectBuilder
        {
            /// <summary>
            /// Builders from objects from <see cref="LengthToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for objects.</returns>
            private static Dictionary<int, AtomicObjectBuilderMethod<LengthToolSettings>> GetBuilders()
            {
                // Keep these keys identical to the element builder's, so that every version that
                // can be saved can also be loaded.
                return new Dictionary<int, AtomicObjectBuilderMethod<LengthToolSettings>>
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
            public static LengthToolSettings BuildObject(
                XElement                    element,
                int                         version,
                Func<LengthToolSettings>    defaultValueFunction,
                AtomicErrorRecord           errorRecord)
            {
                // defaultValueFunction is not passed to the reader, so the result comes only from
                // the element and errorRecord. An unsupported version throws ArgumentException.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds object with the specified data.
            /// </summary>
            /// <param name="element">Element from which to build.</param>
            /// <param name="errorRecord">Error record.</param>
            /// <returns>Built object.</returns>
            private static LengthToolSettings Build0001(
                XElement          element,
                AtomicErrorRecord errorRecord)
            {
                // The version passed here must equal this method's key and the version the element
                // was written with. Keep all three in step when adding versions.
                return AtomicReader.BuildObject
                <LengthToolSettings>(element, 1, errorRecord);
            }

            /// <summary>
            /// Dictionary of objects builders for each supported version.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<LengthToolSettings> Builders =
                new AtomicObjectBuilderDictionary<LengthToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Constants for the <see cref="LengthToolSettings"/>.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Constants of the version 0001.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// Length parameter of the extend/shorten tool.
                /// </summary>
                public static readonly XName Length = XName.Get(nameof(Length));

                /// <summary>
                /// Units of measurement concerning the tool length.
                /// </summary>
                public static readonly XName LengthUnits = XName.Get(nameof(LengthUnits));

                /// <summary>
                /// If set to true, it is possible to extend or shorten the path end; otherwise the start. Not applicable to goal reaching or adding modes.
                /// </summary>
                public static readonly XName IsExtendingEnd = XName.Get(nameof(IsExtendingEnd));

                /// <summary>
                /// If set to <value>true</value>, only split and join tools are used to adjust the path based on the input. Special method is used if set to <value>false</value>.
                /// </summary>
                public static readonly XName IsStayingConnected = XName.Get(nameof(IsStayingConnected));
            }
        }
    }
}
