using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    /// <summary>
    /// Serialization of the <see cref="AddRemovePointsToolSettings"/>.
    /// </summary>
    public static class AddRemovePointsToolSettingsXml
    {
        /// <summary>
        /// Element builder for <see cref="AddRemovePointsToolSettings"/>.
        /// </summary>
        public static class ElementBuilder
        {
            /// <summary>
            /// Builders for elements from <see cref="AddRemovePointsToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for elements.</returns>
            private static Dictionary<int, AtomicElementBuilderMethod<AddRemovePointsToolSettings>> GetBuilders()
            {
                // Each key is a serialization version and maps to the writer for that version.
                // Adding a version means adding a new entry here and keeping the existing ones, so
                // callers that still ask for version 1 keep producing the same layout.
                return new Dictionary<int, AtomicElementBuilderMethod<AddRemovePointsToolSettings>>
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
            public static XElement BuildElement(XName name, AddRemovePointsToolSettings data, int version)
            {
                // The version is looked up in Builders. A version without an entry makes this
                // throw ArgumentException, as documented above, so callers must only pass keys
                // registered in GetBuilders.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds element with the specified data.
            /// </summary>
            /// <param name="data">Element data.</param>
            /// <returns>Built element.</returns>
            private static IEnumerable<XElement> Build0001(AddRemovePointsToolSettings data)
            {
                // The literal 1 has to match the dictionary key this method is registered under.
                // If a later Build0002 copies this method without changing the number, it would
                // write version 1 elements under a version 2 entry.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }

            /// <summary>
            /// Dictionary of elements builders for each supported version.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<AddRemovePointsToolSettings> Builders =
                new AtomicElementBuilderDictionary<AddRemovePointsToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Object builder for <see cref="AddRemovePointsToolSettings"/>.
        /// </summary>
        public static class ObjectBuilder
        {
            /// <summary>
            /// Builders from objects from <see cref="AddRemovePointsToolSettings"/>
            /// for each supported version.
            /// </summary>
            /// <returns>Builders for objects.</returns>
            private static Dictionary<int, AtomicObjectBuilderMethod<AddRemovePointsToolSettings>> GetBuilders()
            {
                // The reader table mirrors the writer table key for key. A version that can be
                // written but has no entry here could not be read back, so both dictionaries are
                // extended together.
                return new Dictionary<int, AtomicObjectBuilderMethod<AddRemovePointsToolSettings>>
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
            public static AddRemovePointsToolSettings BuildObject(
                XElement                          element,
                int                               version,
                Func<AddRemovePointsToolSettings> defaultValueFunction,
                AtomicErrorRecord                 errorRecord)
            {
                // defaultValueFunction is not passed on, so what this returns depends only on the
                // element, the version and errorRecord. An unregistered version throws
                // ArgumentException before any element content is read.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds object with the specified data.
            /// </summary>
            /// <param name="element">Element from which to build.</param>
            /// <param name="errorRecord">Error record.</param>
            /// <returns>Built object.</returns>
            private static AddRemovePointsToolSettings Build0001(
                XElement          element,
                AtomicErrorRecord errorRecord)
            {
                // The version argument 1 must equal the key under which this reader is registered,
                // and must match the 1 used by the element builder, so that what was written with
                // version 1 is read back the same way.
                return AtomicReader.BuildObject
                    <AddRemovePointsToolSettings>(element, 1, errorRecord);
            }

            /// <summary>
            /// Dictionary of objects builders for each supported version.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<AddRemovePointsToolSettings> Builders =
                new AtomicObjectBuilderDictionary<AddRemovePointsToolSettings>(GetBuilders());
        }

        /// <summary>
        /// Constants for the <see cref="AddRemovePointsToolSettings"/>.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Constants of the version 0001.
            /// </summary>
            public static class V0001
            {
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

                /// <summary>
                /// Whether the erase/add modes will anchor the removed points with thinning.
                /// </summary>
                public static readonly XName IsCombineThinningEnabled = XName.Get(nameof(IsCombineThinningEnabled));

                /// <summary>
                /// Maximum error permitted between the effective path and the original one when adding anchors with erase/add mode.
                /// </summary>
                public static readonly XName CombineThinningMaximumError = XName.Get(nameof(CombineThinningMaximumError));

                /// <summary>
                /// Whether the labels of the inheriting points in these settings are visible or not.
                /// </summary>
                public static readonly XName IsLabelVisible = XName.Get(nameof(IsLabelVisible));
            }
        }
    }
}
