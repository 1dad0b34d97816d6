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
/// Provides static methods for building and reading <see cref="ScaleToolSettings" /> as <see cref="XElement" />s.
/// </summary>
public static class ScaleToolSettingsXml {
    /// <summary>
    /// Provides methods for building <see cref="ScaleToolSettings" /> as <see cref="XElement" />s.
    /// </summary>
    public static class ElementBuilder {
        // Lazily initializes the builders.
        private static Dictionary<int, AtomicElementBuilderMethod<ScaleToolSettings>> GetBuilders() {
            // Each key is a format version and maps to the method that writes that version. Every
            // version listed here needs a matching entry in the ObjectBuilder table.
            return new Dictionary<int, AtomicElementBuilderMethod<ScaleToolSettings>> { 
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Returns the specified <see cref="ScaleToolSettings" /> as an <see cref="XElement" />.
        /// </summary>
        /// <param name="data">
        /// The <see cref="ScaleToolSettings" /> to convert to an <see cref="XElement" />.
        /// </param>
        /// <param name="name">
        /// The name to use for the root <see cref="XElement" />.
        /// </param>
        /// <param name="version">
        /// The version of <see cref="ScaleToolSettingsXml" /> to use when converting the object to an
        /// <see cref="XElement" />. The latest version will be used if no version is specified.
        /// </param>
        public static XElement BuildElement(XName name, ScaleToolSettings data, int version) {
            // The version argument picks the builder from Builders that writes the property
            // elements.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Version 1 writes one element per property, named by Constants.V0001.
        /// </summary>
        private static IEnumerable<XElement> Build0001(ScaleToolSettings data) {
            // The 1 passed here must equal the dictionary key that selects this method.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
        /// <summary>
        /// The static initializer builds the version table once, before any builder method is
        /// called.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<ScaleToolSettings> Builders = new AtomicElementBuilderDictionary<ScaleToolSettings>(GetBuilders());
    }

    /// <summary>
    /// Provides methods for creating <see cref="ScaleToolSettings" /> from <see cref="XElement" />s.
    /// </summary>
    public static class ObjectBuilder {
        // Lazily initializes the builders.
        private static Dictionary<int, AtomicObjectBuilderMethod<ScaleToolSettings>> GetBuilders() {
            // Each key is a format version and maps to the method that reads that version. This
            // table must stay in step with the ElementBuilder table.
            return new Dictionary<int, AtomicObjectBuilderMethod<ScaleToolSettings>> { 
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Returns a <see cref="ScaleToolSettings" /> created from the specified <see cref="XElement" />.
        /// </summary>
        /// <param name="element">
        /// The <see cref="XElement" /> to read a <see cref="ScaleToolSettings" /> object from. If no value is supplied,
        /// the default <see cref="ScaleToolSettings" /> will be returned.
        /// </param>
        /// <param name="version">
        /// The version of <see cref="ScaleToolSettingsXml" /> to use when creating the object from the
        /// <see cref="XElement" />. If no version is specified, the version number of <paramref name="element" />
        /// will be used to determine the version of <see cref="ScaleToolSettingsXml" /> to use. If no valid version
        /// can be found, the latest version will be used.
        /// </param>
        /// <param name="defaultValueFunction">An optional method to call that returns the value to use as the default value.</param>
        /// <param name="errorRecord">
        /// An <see cref="AtomicErrorRecord" />, if passed, that records any errors encountered while reading
        /// <paramref name="element" />.
        /// </param>
        public static ScaleToolSettings BuildObject(XElement element, int version, Func<ScaleToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord) {
            // defaultValueFunction is not passed to the reader, so it has no effect in this
            // method.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        // Build object from version 1
        private static ScaleToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord) {
            // Reads the property elements named in Constants.V0001, and records any failures in
            // errorRecord when it is supplied.
            return AtomicReader.BuildObject<ScaleToolSettings>(element, 1, errorRecord);
        }
        /// <summary>
        /// The static initializer builds the version table once for the class.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<ScaleToolSettings> Builders = new AtomicObjectBuilderDictionary<ScaleToolSettings>(GetBuilders());
    }

    /// <summary>
    /// Provides access to <see cref="XElement" /> and property names used by <see cref="ScaleToolSettings" />.
    /// </summary>
    public static class Constants {
        /// <summary>
        /// Provides access to <see cref="XElement" /> and property names used by <see cref="ScaleToolSettings" /> for version 1.
        /// </summary>
        public static class V0001 {
            /// <summary>
            /// The name of the <see cref="ScaleToolSettings.IsRelativeScaling" /> property.
            /// </summary>
            public static readonly XName IsRelativeScaling = XName.Get("IsRelativeScaling");

            /// <summary>
            /// The name of the <see cref="ScaleToolSettings.FactorX" /> property.
            /// </summary>
            public static readonly XName FactorX = XName.Get("FactorX");

            /// <summary>
            /// The name of the <see cref="ScaleToolSettings.FactorY" /> property.
            /// </summary>
            public static readonly XName FactorY = XName.Get("FactorY");

            /// <summary>
            /// The name of the <see cref="ScaleToolSettings.LinkScaleFactors" /> property.
            /// </summary>
            public static readonly XName LinkScaleFactors = XName.Get("LinkScaleFactors");


        }
    }
}
}
