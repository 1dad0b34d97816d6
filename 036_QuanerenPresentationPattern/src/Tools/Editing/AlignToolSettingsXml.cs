using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    /// <summary>
    /// Serialization of the <see cref="AlignToolSettings"/>.
    /// </summary>
    public static class AlignToolSettingsXml
    {
        /// <summary>
        /// Element builder for <see cref="AlignToolSettings"/>.
        /// </summary>
        public static class ElementBuilder
        {
            /// <summary>
            /// Builders for elements from <see cref="AlignToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for elements.</returns>
            private static Dictionary<int, AtomicElementBuilderMethod<AlignToolSettings>> GetBuilders()
            {
                // There is one entry, version 1. Every version a caller may request, including any
                // later one, needs its own entry in this dictionary. Otherwise BuildElement
                // rejects it.
                return new Dictionary<int, AtomicElementBuilderMethod<AlignToolSettings>>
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
            public static XElement BuildElement(XName name, AlignToolSettings data, int version)
            {
                // Dispatches through Builders by version. Asking for a version that has no entry
                // throws ArgumentException, so settings written under a newer version number need
                // a new builder registered first.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds element with the specified data.
            /// </summary>
            /// <param name="data">Element data.</param>
            /// <returns>Built element.</returns>
            private static IEnumerable<XElement> Build0001(AlignToolSettings data)
            {
                // The hard-coded 1 ties this writer to version 1. It must stay equal both to its
                // key in GetBuilders and to the version the matching object builder reads with.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }

            /// <summary>
            /// Dictionary of elements builders for each supported version.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<AlignToolSettings> Builders =
                new AtomicElementBuilderDictionary<AlignToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Object builder for <see cref="AlignToolSettings"/>.
        /// </summary>
        public static class ObjectBuilder
        {
            /// <summary>
            /// Builders from objects from <see cref="AlignToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for objects.</returns>
            private static Dictionary<int, AtomicObjectBuilderMethod<AlignToolSettings>> GetBuilders()
            {
                // The keys here must mirror the element builder's keys. A version written by
                // ElementBuilder but missing here could be saved but never loaded back.
                return new Dictionary<int, AtomicObjectBuilderMethod<AlignToolSettings>>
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
            public static AlignToolSettings BuildObject(
                XElement                   element,
                int                        version,
                Func<AlignToolSettings>    defaultValueFunction,
                AtomicErrorRecord          errorRecord)
            {
                // defaultValueFunction is accepted but not forwarded, so callers cannot rely on it
                // to fill in values here. An unsupported version throws ArgumentException.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds object with the specified data.
            /// </summary>
            /// <param name="element">Element from which to build.</param>
            /// <param name="errorRecord">Error record.</param>
            /// <returns>Built object.</returns>
            private static AlignToolSettings Build0001(
                XElement          element,
                AtomicErrorRecord errorRecord)
            {
                // The version literal has to match both this method's key and the version used
                // when the element was built. Otherwise reading and writing would disagree about
                // the layout.
                return AtomicReader.BuildObject
                <AlignToolSettings>(element, 1, errorRecord);
            }

            /// <summary>
            /// Dictionary of objects builders for each supported version.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<AlignToolSettings> Builders =
                new AtomicObjectBuilderDictionary<AlignToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Constants for the <see cref="AlignToolSettings"/>.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Constants of the version 0001.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// Whether the axis of alignment for the point align options is horizontal or vertical.
                /// </summary>
                public static readonly XName IsAlignmentHorizontal = XName.Get(nameof(IsAlignmentHorizontal));
            }
        }
    }
}
