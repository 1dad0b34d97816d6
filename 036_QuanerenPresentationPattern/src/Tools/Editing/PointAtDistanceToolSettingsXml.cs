using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    /// <summary>
    /// Serialization of the <see cref="PointAtDistanceToolSettings"/>.
    /// </summary>
    public static class PointAtDistanceToolSettingsXml
    {
        /// <summary>
        /// Element builder for <see cref="PointAtDistanceToolSettings"/>.
        /// </summary>
        public static class ElementBuilder
        {
            /// <summary>
            /// Builders for elements from <see cref="PointAtDistanceToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for elements.</returns>
            private static Dictionary<int, AtomicElementBuilderMethod<PointAtDistanceToolSettings>> GetBuilders()
            {
                // Maps version 1 to its writer. A new format version is added as a further entry
                // rather than by changing this one, so previously chosen versions keep producing
                // the same output.
                return new Dictionary<int, AtomicElementBuilderMethod<PointAtDistanceToolSettings>>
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
            public static XElement BuildElement(XName name, PointAtDistanceToolSettings data, int version)
            {
                // The version is looked up in Builders. Any number other than a registered key,
                // for example 0 or 2 while only 1 exists, throws ArgumentException.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds element with the specified data.
            /// </summary>
            /// <param name="data">Element data.</param>
            /// <returns>Built element.</returns>
            private static IEnumerable<XElement> Build0001(PointAtDistanceToolSettings data)
            {
                // The 1 passed here must stay in step with this method's dictionary key and with
                // the reader's Build0001, because the same settings type is written and read by
                // version number.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }

            /// <summary>
            /// Dictionary of elements builders for each supported version.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<PointAtDistanceToolSettings> Builders =
                new AtomicElementBuilderDictionary<PointAtDistanceToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Object builder for <see cref="PointAtDistanceToolSettings"/>.
        /// </summary>
        public static class ObjectBuilder
        {
            /// <summary>
            /// Builders from objects from <see cref="PointAtDistanceToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for objects.</returns>
            private static Dictionary<int, AtomicObjectBuilderMethod<PointAtDistanceToolSettings>> GetBuilders()
            {
                // The reader entries must mirror the writer entries in GetBuilders of
                // ElementBuilder. If a version is missing on either side, writing or reading that
                // version fails.
                return new Dictionary<int, AtomicObjectBuilderMethod<PointAtDistanceToolSettings>>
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
            public static PointAtDistanceToolSettings BuildObject(
                XElement                         element,
                int                              version,
                Func<PointAtDistanceToolSettings> defaultValueFunction,
                AtomicErrorRecord                errorRecord)
            {
                // Only element, version and errorRecord reach the reader. defaultValueFunction
                // plays no part in the result of this call, and an unregistered version throws
                // ArgumentException.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds object with the specified data.
            /// </summary>
            /// <param name="element">Element from which to build.</param>
            /// <param name="errorRecord">Error record.</param>
            /// <returns>Built object.</returns>
            private static PointAtDistanceToolSettings Build0001(
                XElement          element,
                AtomicErrorRecord errorRecord)
            {
                // Reads with version 1. This must equal the key this method is registered under
                // and the version used by the matching element writer.
                return AtomicReader.BuildObject
                    <PointAtDistanceToolSettings>(element, 1, errorRecord);
            }

            /// <summary>
            /// Dictionary of objects builders for each supported version.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<PointAtDistanceToolSettings> Builders =
                new AtomicObjectBuilderDictionary<PointAtDistanceToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Constants for the <see cref="PointAtDistanceToolSettings"/>.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Constants of the version 0001.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// Distance of the new adding point from the previous one.
                /// </summary>
                public static readonly XName Distance = XName.Get(nameof(Distance));

                /// <summary>
                /// Units of measurement of the distance.
                /// </summary>
                public static readonly XName DistanceUnits = XName.Get(nameof(DistanceUnits));

                /// <summary>
                /// Distance datum relative to which the distance is calculated.
                /// </summary>
                public static readonly XName Datum = XName.Get(nameof(Datum));

                /// <summary>
                /// Whether the tool is in the repeating adding mode.
                /// </summary>
                public static readonly XName IsRepeating = XName.Get(nameof(IsRepeating));

                /// <summary>
                /// Whether the inheriting plotting tool should be overridden by <see cref="PointToolReference"/>.
                /// </summary>
                public static readonly XName OverrideInheritingPlottingTool = XName.Get(nameof(OverrideInheritingPlottingTool));

                /// <summary>
                /// Overriding plotting for inheriting points.
                /// </summary>
                public static readonly XName PointToolReference = XName.Get(nameof(PointToolReference));

                /// <summary>
                /// Label of the points plotting.
                /// </summary>
                public static readonly XName PointLabel = XName.Get(nameof(PointLabel));

                /// <summary>
                /// Radius of the points plotting.
                /// </summary>
                public static readonly XName PointRadius = XName.Get(nameof(PointRadius));

                /// <summary>
                /// Rotation of the points plotting.
                /// </summary>
                public static readonly XName PointRotation = XName.Get(nameof(PointRotation));
            }
        }
    }
}
