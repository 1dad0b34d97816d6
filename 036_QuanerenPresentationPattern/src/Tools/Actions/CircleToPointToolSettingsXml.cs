using System;
using System.Collections.Generic;

using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global
// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Tools.Actions {
/// <summary>
/// Provides static methods for building and reading <see cref="CircleToPointToolSettings" /> as <see cref="XElement" />s.
/// </summary>
public static class CircleToPointToolSettingsXml {
    /// <summary>
    /// Provides methods for building <see cref="CircleToPointToolSettings" /> as <see cref="XElement" />s.
    /// </summary>
    public static class ElementBuilder {
        // Lazily initializes the builders.
        private static Dictionary<int, AtomicElementBuilderMethod<CircleToPointToolSettings>> GetBuilders() {
            // Each key is a format version and maps to the method that writes that version. A new
            // version needs entries both here and in the ObjectBuilder table.
            return new Dictionary<int, AtomicElementBuilderMethod<CircleToPointToolSettings>> { 
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Returns the specified <see cref="CircleToPointToolSettings" /> as an <see cref="XElement" />.
        /// </summary>
        /// <param name="data">
        /// The <see cref="CircleToPointToolSettings" /> to convert to an <see cref="XElement" />.
        /// </param>
        /// <param name="name">
        /// The name to use for the root <see cref="XElement" />.
        /// </param>
        /// <param name="version">
        /// The version of <see cref="CircleToPointToolSettingsXml" /> to use when converting the object to an
        /// <see cref="XElement" />. The latest version will be used if no version is specified.
        /// </param>
        public static XElement BuildElement(XName name, CircleToPointToolSettings data, int version) {
            // The version argument selects the writer from Builders. The nine property names of
            // version 1 are listed in Constants.V0001.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Version 1 writes one element for each of the nine properties, covering both the
        /// circle-to-point and point-to-circle settings.
        /// </summary>
        private static IEnumerable<XElement> Build0001(CircleToPointToolSettings data) {
            // The 1 passed here must equal this method's dictionary key, or the output would be
            // labelled with the wrong format version.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
        /// <summary>
        /// The static initializer builds the version table once, before any builder method runs.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<CircleToPointToolSettings> Builders = new AtomicElementBuilderDictionary<CircleToPointToolSettings>(GetBuilders());
    }

    /// <summary>
    /// Provides methods for creating <see cref="CircleToPointToolSettings" /> from <see cref="XElement" />s.
    /// </summary>
    public static class ObjectBuilder {
        // Lazily initializes the builders.
        private static Dictionary<int, AtomicObjectBuilderMethod<CircleToPointToolSettings>> GetBuilders() {
            // Each key is a format version and maps to the method that reads that version. This
            // table must stay in step with the writer table above.
            return new Dictionary<int, AtomicObjectBuilderMethod<CircleToPointToolSettings>> { 
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Returns a <see cref="CircleToPointToolSettings" /> created from the specified <see cref="XElement" />.
        /// </summary>
        /// <param name="element">
        /// The <see cref="XElement" /> to read a <see cref="CircleToPointToolSettings" /> object from. If no value is supplied,
        /// the default <see cref="CircleToPointToolSettings" /> will be returned.
        /// </param>
        /// <param name="version">
        /// The version of <see cref="CircleToPointToolSettingsXml" /> to use when creating the object from the
        /// <see cref="XElement" />. If no version is specified, the version number of <paramref name="element" />
        /// will be used to determine the version of <see cref="CircleToPointToolSettingsXml" /> to use. If no valid version
        /// can be found, the latest version will be used.
        /// </param>
        /// <param name="defaultValueFunction">An optional method to call that returns the value to use as the default value.</param>
        /// <param name="errorRecord">
        /// An <see cref="AtomicErrorRecord" />, if passed, that records any errors encountered while reading
        /// <paramref name="element" />.
        /// </param>
        public static CircleToPointToolSettings BuildObject(XElement element, int version, Func<CircleToPointToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord) {
            // defaultValueFunction is not passed on, so callers cannot change the default through
            // this parameter.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        // Build object from version 1
        private static CircleToPointToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord) {
            // Reads the version 1 property elements for both conversion directions, and records
            // any failures in errorRecord when one is supplied.
            return AtomicReader.BuildObject<CircleToPointToolSettings>(element, 1, errorRecord);
        }
        /// <summary>
        /// The static initializer builds the version table once for the class.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<CircleToPointToolSettings> Builders = new AtomicObjectBuilderDictionary<CircleToPointToolSettings>(GetBuilders());
    }

    /// <summary>
    /// Provides access to <see cref="XElement" /> and property names used by <see cref="CircleToPointToolSettings" />.
    /// </summary>
    public static class Constants {
        /// <summary>
        /// Provides access to <see cref="XElement" /> and property names used by <see cref="CircleToPointToolSettings" /> for version 1.
        /// </summary>
        public static class V0001 {
            /// <summary>
            /// The name of the <see cref="CircleToPointToolSettings.IsConvertingCircles" /> property.
            /// </summary>
            public static readonly XName IsConvertingCircles = XName.Get("IsConvertingCircles");

            /// <summary>
            /// The name of the <see cref="CircleToPointToolSettings.OverridePointRadius" /> property.
            /// </summary>
            public static readonly XName OverridePointRadius = XName.Get("OverridePointRadius");

            /// <summary>
            /// The name of the <see cref="CircleToPointToolSettings.PointRadius" /> property.
            /// </summary>
            public static readonly XName PointRadius = XName.Get("PointRadius");

            /// <summary>
            /// The name of the <see cref="CircleToPointToolSettings.PointRotation" /> property.
            /// </summary>
            public static readonly XName PointRotation = XName.Get("PointRotation");

            /// <summary>
            /// The name of the <see cref="CircleToPointToolSettings.PointToolReference" /> property.
            /// </summary>
            public static readonly XName PointToolReference = XName.Get("PointToolReference");

            /// <summary>
            /// The name of the <see cref="CircleToPointToolSettings.IsConvertingPoints" /> property.
            /// </summary>
            public static readonly XName IsConvertingPoints = XName.Get("IsConvertingPoints");

            /// <summary>
            /// The name of the <see cref="CircleToPointToolSettings.OverrideCircleRadius" /> property.
            /// </summary>
            public static readonly XName OverrideCircleRadius = XName.Get("OverrideCircleRadius");

            /// <summary>
            /// The name of the <see cref="CircleToPointToolSettings.CircleRadius" /> property.
            /// </summary>
            public static readonly XName CircleRadius = XName.Get("CircleRadius");

            /// <summary>
            /// The name of the <see cref="CircleToPointToolSettings.CircleToolReference" /> property.
            /// </summary>
            public static readonly XName CircleToolReference = XName.Get("CircleToolReference");


        }
    }
}
}
