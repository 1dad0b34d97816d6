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
/// Provides static methods for building and reading <see cref="ThinToolSettings" /> as <see cref="XElement" />s.
/// </summary>
public static class ThinToolSettingsXml {
    /// <summary>
    /// Provides methods for building <see cref="ThinToolSettings" /> as <see cref="XElement" />s.
    /// </summary>
    public static class ElementBuilder {
        // Lazily initializes the builders.
        private static Dictionary<int, AtomicElementBuilderMethod<ThinToolSettings>> GetBuilders() {
            // Each key is a format version and maps to the method that writes that version. Keep
            // these keys identical to the ObjectBuilder keys.
            return new Dictionary<int, AtomicElementBuilderMethod<ThinToolSettings>> { 
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Returns the specified <see cref="ThinToolSettings" /> as an <see cref="XElement" />.
        /// </summary>
        /// <param name="data">
        /// The <see cref="ThinToolSettings" /> to convert to an <see cref="XElement" />.
        /// </param>
        /// <param name="name">
        /// The name to use for the root <see cref="XElement" />.
        /// </param>
        /// <param name="version">
        /// The version of <see cref="ThinToolSettingsXml" /> to use when converting the object to an
        /// <see cref="XElement" />. The latest version will be used if no version is specified.
        /// </param>
        public static XElement BuildElement(XName name, ThinToolSettings data, int version) {
            // The version argument selects the builder from Builders that writes the property
            // elements.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Version 1 writes the MaximumError and IsShowingOriginalGeometryPoints elements.
        /// </summary>
        private static IEnumerable<XElement> Build0001(ThinToolSettings data) {
            // The 1 passed here must match the dictionary key that selects this method.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
        /// <summary>
        /// The static initializer builds the version table once for the class.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<ThinToolSettings> Builders = new AtomicElementBuilderDictionary<ThinToolSettings>(GetBuilders());
    }

    /// <summary>
    /// Provides methods for creating <see cref="ThinToolSettings" /> from <see cref="XElement" />s.
    /// </summary>
    public static class ObjectBuilder {
        // Lazily initializes the builders.
        private static Dictionary<int, AtomicObjectBuilderMethod<ThinToolSettings>> GetBuilders() {
            // Each key is a format version and maps to the method that reads that version,
            // matching the writer table.
            return new Dictionary<int, AtomicObjectBuilderMethod<ThinToolSettings>> { 
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Returns a <see cref="ThinToolSettings" /> created from the specified <see cref="XElement" />.
        /// </summary>
        /// <param name="element">
        /// The <see cref="XElement" /> to read a <see cref="ThinToolSettings" /> object from. If no value is supplied,
        /// the default <see cref="ThinToolSettings" /> will be returned.
        /// </param>
        /// <param name="version">
        /// The version of <see cref="ThinToolSettingsXml" /> to use when creating the object from the
        /// <see cref="XElement" />. If no version is specified, the version number of <paramref name="element" />
        /// will be used to determine the version of <see cref="ThinToolSettingsXml" /> to use. If no valid version
        /// can be found, the latest version will be used.
        /// </param>
        /// <param name="defaultValueFunction">An optional method to call that returns the value to use as the default value.</param>
        /// <param name="errorRecord">
        /// An <see cref="AtomicErrorRecord" />, if passed, that records any errors encountered while reading
        /// <paramref name="element" />.
        /// </param>
        public static ThinToolSettings BuildObject(XElement element, int version, Func<ThinToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord) {
            // defaultValueFunction is not forwarded, so it does not affect the result.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        // Build object from version 1
        private static ThinToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord) {
            // Reads the version 1 property elements, and reports any failures to errorRecord when
            // it is supplied.
            return AtomicReader.BuildObject<ThinToolSettings>(element, 1, errorRecord);
        }
        /// <summary>
        /// The static initializer builds the version table once for the class.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<ThinToolSettings> Builders = new AtomicObjectBuilderDictionary<ThinToolSettings>(GetBuilders());
    }

    /// <summary>
    /// Provides access to <see cref="XElement" /> and property names used by <see cref="ThinToolSettings" />.
    /// </summary>
    public static class Constants {
        /// <summary>
        /// Provides access to <see cref="XElement" /> and property names used by <see cref="ThinToolSettings" /> for version 1.
        /// </summary>
        public static class V0001 {
            /// <summary>
            /// The name of the <see cref="ThinToolSettings.MaximumError" /> property.
            /// </summary>
            public static readonly XName MaximumError = XName.Get("MaximumError");

            /// <summary>
            /// The name of the <see cref="ThinToolSettings.IsShowingOriginalGeometryPoints" /> property.
            /// </summary>
            public static readonly XName IsShowingOriginalGeometryPoints = XName.Get("IsShowingOriginalGeometryPoints");


        }
    }
}
}
