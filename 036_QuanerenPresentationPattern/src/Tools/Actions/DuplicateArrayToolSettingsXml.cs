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
/// Provides static methods for building and reading <see cref="DuplicateArrayToolSettings" /> as <see cref="XElement" />s.
/// </summary>
public static class DuplicateArrayToolSettingsXml {
    /// <summary>
    /// Provides methods for building <see cref="DuplicateArrayToolSettings" /> as <see cref="XElement" />s.
    /// </summary>
    public static class ElementBuilder {
        // Lazily initializes the builders.
        private static Dictionary<int, AtomicElementBuilderMethod<DuplicateArrayToolSettings>> GetBuilders() {
            // Each key is a format version and maps to the method that writes that version. New
            // versions must be added both here and in the ObjectBuilder table.
            return new Dictionary<int, AtomicElementBuilderMethod<DuplicateArrayToolSettings>> { 
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Returns the specified <see cref="DuplicateArrayToolSettings" /> as an <see cref="XElement" />.
        /// </summary>
        /// <param name="data">
        /// The <see cref="DuplicateArrayToolSettings" /> to convert to an <see cref="XElement" />.
        /// </param>
        /// <param name="name">
        /// The name to use for the root <see cref="XElement" />.
        /// </param>
        /// <param name="version">
        /// The version of <see cref="DuplicateArrayToolSettingsXml" /> to use when converting the object to an
        /// <see cref="XElement" />. The latest version will be used if no version is specified.
        /// </param>
        public static XElement BuildElement(XName name, DuplicateArrayToolSettings data, int version) {
            // The version argument selects the writer from Builders. The ten property names of
            // version 1 are listed in Constants.V0001.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        /// <summary>
        /// Version 1 writes one element per property: the rows, columns, spacing and scaling
        /// settings.
        /// </summary>
        private static IEnumerable<XElement> Build0001(DuplicateArrayToolSettings data) {
            // The 1 passed here must equal this method's dictionary key, or the elements would be
            // written under the wrong version's rules.
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
        /// <summary>
        /// The static initializer builds the version table once, before any builder method runs.
        /// </summary>
        private static readonly AtomicElementBuilderDictionary<DuplicateArrayToolSettings> Builders = new AtomicElementBuilderDictionary<DuplicateArrayToolSettings>(GetBuilders());
    }

    /// <summary>
    /// Provides methods for creating <see cref="DuplicateArrayToolSettings" /> from <see cref="XElement" />s.
    /// </summary>
    public static class ObjectBuilder {
        // Lazily initializes the builders.
        private static Dictionary<int, AtomicObjectBuilderMethod<DuplicateArrayToolSettings>> GetBuilders() {
            // Each key is a format version and maps to the method that reads that version. This
            // table must stay in step with the writer table.
            return new Dictionary<int, AtomicObjectBuilderMethod<DuplicateArrayToolSettings>> { 
                { 1, Build0001 }
            };
        }

        /// <summary>
        /// Returns a <see cref="DuplicateArrayToolSettings" /> created from the specified <see cref="XElement" />.
        /// </summary>
        /// <param name="element">
        /// The <see cref="XElement" /> to read a <see cref="DuplicateArrayToolSettings" /> object from. If no value is supplied,
        /// the default <see cref="DuplicateArrayToolSettings" /> will be returned.
        /// </param>
        /// <param name="version">
        /// The version of <see cref="DuplicateArrayToolSettingsXml" /> to use when creating the object from the
        /// <see cref="XElement" />. If no version is specified, the version number of <paramref name="element" />
        /// will be used to determine the version of <see cref="DuplicateArrayToolSettingsXml" /> to use. If no valid version
        /// can be found, the latest version will be used.
        /// </param>
        /// <param name="defaultValueFunction">An optional method to call that returns the value to use as the default value.</param>
        /// <param name="errorRecord">
        /// An <see cref="AtomicErrorRecord" />, if passed, that records any errors encountered while reading
        /// <paramref name="element" />.
        /// </param>
        public static DuplicateArrayToolSettings BuildObject(XElement element, int version, Func<DuplicateArrayToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord) {
            // defaultValueFunction is not forwarded to the reader, so it has no effect on the
            // object returned.
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        // Build object from version 1
        private static DuplicateArrayToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord) {
            // Reads the version 1 property elements, and records any failures in errorRecord when
            // one is supplied.
            return AtomicReader.BuildObject<DuplicateArrayToolSettings>(element, 1, errorRecord);
        }
        /// <summary>
        /// The static initializer builds the version table once for the class.
        /// </summary>
        private static readonly AtomicObjectBuilderDictionary<DuplicateArrayToolSettings> Builders = new AtomicObjectBuilderDictionary<DuplicateArrayToolSettings>(GetBuilders());
    }

    /// <summary>
    /// Provides access to <see cref="XElement" /> and property names used by <see cref="DuplicateArrayToolSettings" />.
    /// </summary>
    public static class Constants {
        /// <summary>
        /// Provides access to <see cref="XElement" /> and property names used by <see cref="DuplicateArrayToolSettings" /> for version 1.
        /// </summary>
        public static class V0001 {
            /// <summary>
            /// The name of the <see cref="DuplicateArrayToolSettings.Rows" /> property.
            /// </summary>
            public static readonly XName Rows = XName.Get("Rows");

            /// <summary>
            /// The name of the <see cref="DuplicateArrayToolSettings.Columns" /> property.
            /// </summary>
            public static readonly XName Columns = XName.Get("Columns");

            /// <summary>
            /// The name of the <see cref="DuplicateArrayToolSettings.RowSpacing" /> property.
            /// </summary>
            public static readonly XName RowSpacing = XName.Get("RowSpacing");

            /// <summary>
            /// The name of the <see cref="DuplicateArrayToolSettings.ColumnSpacing" /> property.
            /// </summary>
            public static readonly XName ColumnSpacing = XName.Get("ColumnSpacing");

            /// <summary>
            /// The name of the <see cref="DuplicateArrayToolSettings.AutoRowAndColumnSpacing" /> property.
            /// </summary>
            public static readonly XName AutoRowAndColumnSpacing = XName.Get("AutoRowAndColumnSpacing");

            /// <summary>
            /// The name of the <see cref="DuplicateArrayToolSettings.IsScaling" /> property.
            /// </summary>
            public static readonly XName IsScaling = XName.Get("IsScaling");

            /// <summary>
            /// The name of the <see cref="DuplicateArrayToolSettings.IsMaintainingAspectRatio" /> property.
            /// </summary>
            public static readonly XName IsMaintainingAspectRatio = XName.Get("IsMaintainingAspectRatio");

            /// <summary>
            /// The name of the <see cref="DuplicateArrayToolSettings.ScaleWidth" /> property.
            /// </summary>
            public static readonly XName ScaleWidth = XName.Get("ScaleWidth");

            /// <summary>
            /// The name of the <see cref="DuplicateArrayToolSettings.ScaleHeight" /> property.
            /// </summary>
            public static readonly XName ScaleHeight = XName.Get("ScaleHeight");

            /// <summary>
            /// The name of the <see cref="DuplicateArrayToolSettings.AutoScaling" /> property.
            /// </summary>
            public static readonly XName AutoScaling = XName.Get("AutoScaling");


        }
    }
}
}
