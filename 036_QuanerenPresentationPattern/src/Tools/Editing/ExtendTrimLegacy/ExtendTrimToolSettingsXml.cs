using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Editing.ExtendTrimLegacy
{
    /// <summary>
    /// Serialization of the <see cref="ExtendTrimToolSettings"/>.
    /// </summary>
    public static class ExtendTrimToolSettingsXml
    {
        /// <summary>
        /// Element builder for <see cref="ExtendTrimToolSettings"/>.
        /// </summary>
        public static class ElementBuilder
        {
            /// <summary>
            /// Builders for elements from <see cref="ExtendTrimToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for elements.</returns>
            private static Dictionary<int, AtomicElementBuilderMethod<ExtendTrimToolSettings>> GetBuilders()
            {
                // Version 1 is the only key. Later versions are added as new entries beside it so
                // that requests for version 1 still resolve to this builder.
                return new Dictionary<int, AtomicElementBuilderMethod<ExtendTrimToolSettings>>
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
            public static XElement BuildElement(XName name, ExtendTrimToolSettings data, int version)
            {
                // Dispatches by version through Builders. An unregistered version throws
                // ArgumentException, so every version a caller uses must have an entry in
                // GetBuilders.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds element with the specified data.
            /// </summary>
            /// <param name="data">Element data.</param>
            /// <returns>Built element.</returns>
            private static IEnumerable<XElement> Build0001(ExtendTrimToolSettings data)
            {
                // The 1 here must agree with the key in GetBuilders and with the reader's version.
                // Copying this method for a new version requires changing the number too.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }

            /// <summary>
            /// Dictionary of elements builders for each supported version.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<ExtendTrimToolSettings> Builders =
                new AtomicElementBuilderDictionary<ExtendTrimToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Object builder for <see cref="ExtendTrimToolSettings"/>.
        /// </summary>
        public static class ObjectBuilder
        {
            /// <summary>
            /// Builders from objects from <see cref="ExtendTrimToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for objects.</returns>
            private static Dictionary<int, AtomicObjectBuilderMethod<ExtendTrimToolSettings>> GetBuilders()
            {
                // Reader keys mirror writer keys. A version present in only one of the two
                // dictionaries can be written but not read, or read but never produced.
                return new Dictionary<int, AtomicObjectBuilderMethod<ExtendTrimToolSettings>>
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
            public static ExtendTrimToolSettings BuildObject(
                XElement                      element,
                int                           version,
                Func<ExtendTrimToolSettings>  defaultValueFunction,
                AtomicErrorRecord             errorRecord)
            {
                // Only element, version and errorRecord are forwarded. The default value function
                // has no effect on this call, and an unknown version throws ArgumentException.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds object with the specified data.
            /// </summary>
            /// <param name="element">Element from which to build.</param>
            /// <param name="errorRecord">Error record.</param>
            /// <returns>Built object.</returns>
            private static ExtendTrimToolSettings Build0001(
                XElement          element,
                AtomicErrorRecord errorRecord)
            {
                // Must use the same version number as its dictionary key and as the element
                // builder for version 1, so the two sides agree on the layout.
                return AtomicReader.BuildObject
                <ExtendTrimToolSettings>(element, 1, errorRecord);
            }

            /// <summary>
            /// Dictionary of objects builders for each supported version.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<ExtendTrimToolSettings> Builders =
                new AtomicObjectBuilderDictionary<ExtendTrimToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Constants for the <see cref="ExtendTrimToolSettings"/>.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Constants of the version 0001.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// Whether the tool is drawing the inside of the junctions.
                /// </summary>
                public static readonly XName IsJunctionsEnabled = XName.Get(nameof(IsJunctionsEnabled));

                /// <summary>
                /// How far does the tool detect the objects to extend or snap to.
                /// </summary>
                public static readonly XName EntityDetectionRange = XName.Get(nameof(EntityDetectionRange));

                /// <summary>
                /// Whether the tool is showing the preview of the resulting shape when its size is set to same value as of the tool's detection range.
                /// </summary>
                public static readonly XName IsShowingPreview = XName.Get(nameof(IsShowingPreview));

                /// <summary>
                /// Whether the tool is inserting the last selected point as an anchor if the reference point end is in range of the selected point start.
                /// </summary>
                public static readonly XName IsAutomaticallyClosing = XName.Get(nameof(IsAutomaticallyClosing));

                /// <summary>
                /// Whether the corner mode is enabled when snapping to a reference thick element.
                /// </summary>
                public static readonly XName IsCornerModeEnabled = XName.Get(nameof(IsCornerModeEnabled));
            }
        }
    }
}
