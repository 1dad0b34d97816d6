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
/// Provides static methods for building and reading <see cref="RotateToolSettings" /> as <see cref="XElement" />s.
/// </summary>
public static class RotateToolSettingsXml {
    /// <summary>
    /// Provides methods for building <see cref="RotateToolSettings" /> as <see cref="XElement" />s.
    /// </summary>
    public static class ElementBuilder {
        // Lazily initializes the builders.
        private static Dictionary<int, AtomicElementBuilderMethod<RotateToolSettings>> GetBuilders() {
            // Each key is a format version and maps to the method that writes that version. A new
            // version needs a new entry here, and the same number must be added to the
            // ObjectBuilder's table so that files written in it can be read back.
            return new Dictionary<int, AtomicElementBuilderMethod<RotateToolSettings>> { 
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Returns the specified <see cref="RotateToolSettings" /> as an <see cref="XElement" />.
        /// </summary>
        /// <param name="data">
        /// The <see cref="RotateToolSettings" /> to convert to an <see cref="XElement" />.
        /// </param>
        /// <param name="name">
        /// The name to use for the root <see cref="XElement" />.
        /// </param>
        /// <param name="version">
        /// The version of <see cref="RotateToolSettingsXml" /> to use when converting the object to an
        /// <see cref="XElement" />. The latest version will be used if no version is specified.
        /// </param>
        public static XElement BuildElement(XName name, RotateToolSettings data, int version) {
            // The version chosen from Builders decides which property elements are written. The
            // defaultValueFunction parameter on the reading side has no counterpart here.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Version 1 writes one element per property, using the names in Constants.V0001.
        /// </summary>
        private static IEnumerable<XElement> Build0001(RotateToolSettings data) {
            // The literal 1 must match the dictionary key that selects this method, or the
            // elements are written under the wrong version's rules.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
        /// <summary>
        /// This static field is initialized after GetBuilders is declared but before any static
        /// method can run, because static field initializers complete before first use of the
        /// class.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<RotateToolSettings> Builders = new AtomicElementBuilderDictionary<RotateToolSettings>(GetBuilders());
    }

    /// <summary>
    /// Provides methods for creating <see cref="RotateToolSettings" /> from <see cref="XElement" />s.
    /// </summary>
    public static class ObjectBuilder {
        // Lazily initializes the builders.
        private static Dictionary<int, AtomicObjectBuilderMethod<RotateToolSettings>> GetBuilders() {
            // Each key is a format version and maps to the method that reads that version. This
            // table must stay in step with the ElementBuilder table above.
            return new Dictionary<int, AtomicObjectBuilderMethod<RotateToolSettings>> { 
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Returns a <see cref="RotateToolSettings" /> created from the specified <see cref="XElement" />.
        /// </summary>
        /// <param name="element">
        /// The <see cref="XElement" /> to read a <see cref="RotateToolSettings" /> object from. If no value is supplied,
        /// the default <see cref="RotateToolSettings" /> will be returned.
        /// </param>
        /// <param name="version">
        /// The version of <see cref="RotateToolSettingsXml" /> to use when creating the object from the
        /// <see cref="XElement" />. If no version is specified, the version number of <paramref name="element" />
        /// will be used to determine the version of <see cref="RotateToolSettingsXml" /> to use. If no valid version
        /// can be found, the latest version will be used.
        /// </param>
        /// <param name="defaultValueFunction">An optional method to call that returns the value to use as the default value.</param>
        /// <param name="errorRecord">
        /// An <see cref="AtomicErrorRecord" />, if passed, that records any errors encountered while reading
        /// <paramref name="element" />.
        /// </param>
        public static RotateToolSettings BuildObject(XElement element, int version, Func<RotateToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord) {
            // defaultValueFunction is accepted but not passed on in this call, so the supplied
            // default is never used here.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        // Build object from version 1
        private static RotateToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord) {
            // Reads the property elements named in Constants.V0001. Any problems go to errorRecord
            // when one is given.
            return AtomicReader.BuildObject<RotateToolSettings>(element, 1, errorRecord);
        }
        /// <summary>
        /// Built once per AppDomain through the static initializer.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<RotateToolSettings> Builders = new AtomicObjectBuilderDictionary<RotateToolSettings>(GetBuilders());
    }

    /// <summary>
    /// Provides access to <see cref="XElement" /> and property names used by <see cref="RotateToolSettings" />.
    /// </summary>
    public static class Constants {
        /// <summary>
        /// Provides access to <see cref="XElement" /> and property names used by <see cref="RotateToolSettings" /> for version 1.
        /// </summary>
        public static class V0001 {
            /// <summary>
            /// The name of the <see cref="RotateToolSettings.Rotation" /> property.
            /// </summary>
            public static readonly XName Rotation = XName.Get("Rotation");

            /// <summary>
            /// The name of the <see cref="RotateToolSettings.RotateAbout" /> property.
            /// </summary>
            public static readonly XName RotateAbout = XName.Get("RotateAbout");

            /// <summary>
            /// The name of the <see cref="RotateToolSettings.RotateAboutPoint" /> property.
            /// </summary>
            public static readonly XName RotateAboutPoint = XName.Get("RotateAboutPoint");

            /// <summary>
            /// The name of the <see cref="RotateToolSettings.IsRotatingBackgroundPhoto" /> property.
            /// </summary>
            public static readonly XName IsRotatingBackgroundPhoto = XName.Get("IsRotatingBackgroundPhoto");


        }
    }
}
}
