using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Quaneren.Core.Plotting.CustomData;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting.LabelPrinting
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="LabelText"/> type.
    /// </summary>
    public static class LabelTextXml
    {
        /// <summary>
        /// Defines constants for the <see cref="LabelText"/> type.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// The element name.
            /// </summary>
            public static readonly XName Root = XName.Get("LabelText");

            /// <summary>
            /// Defines constants for version 1.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// The source of text for the label text.
                /// </summary>
                public static readonly XName TextSource = XName.Get(nameof(TextSource));

                /// <summary>
                /// The left.
                /// </summary>
                public static readonly XName Left = XName.Get(nameof(Left));

                /// <summary>
                /// The top.
                /// </summary>
                public static readonly XName Top = XName.Get(nameof(Top));

                /// <summary>
                /// The header.
                /// </summary>
                public static readonly XName Header = XName.Get(nameof(Header));

                /// <summary>
                /// The font size.
                /// </summary>
                public static readonly XName FontSize = XName.Get(nameof(FontSize));
            }
        }

        /// <summary>
        /// Defines the element builder methods for the <see cref="LabelText"/> type.
        /// </summary>
        public static class Builder
        {
            #region private

            /// <summary>
            /// Gets a dictionary of version-specific element builder methods.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<LabelText>> GetBuilders()
            {
                // This version table must match the one in Reader.
                return new Dictionary<int, AtomicElementBuilderMethod<LabelText>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific XElement builder methods.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<LabelText> Builders = new AtomicElementBuilderDictionary<LabelText>(GetBuilders());

            #endregion private

            #region public

            /// <summary>
            /// Builds an XML element.
            /// </summary>
            /// <param name="name">The root element name.</param>
            /// <param name="data">The data to be serialized.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <returns>The XML element for the specified version configuration.</returns>
            public static XElement BuildElement(XName name, LabelText data, int version)
            {
                // Callers pass LabelTextXml.Constants.Root as the name, and the template reader
                // recognises text items by that name.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds an XML element for the object.
            /// </summary>
            /// <param name="data">The data being serialized.</param>
            /// <returns>An enumeration of sub-element properties.</returns>
            private static IEnumerable<XElement> Build0001(LabelText data)
            {
                // A null builder means AtomicBuilder picks the property elements by itself.
                return AtomicBuilder.BuildPropertyElements<LabelText>(data, 1, null);
            }

            #endregion public
        }

        /// <summary>
        /// Defines the builder methods for a specific type and builder configuration.
        /// </summary>
        public static class Reader
        {
            #region private

            /// <summary>
            /// Gets a dictionary of version-specific default value builders.
            /// </summary>
            private static Dictionary<int, AtomicObjectBuilderMethod<LabelText>> GetBuilders()
            {
                // Keys mirror the Builder dictionary versions.
                return new Dictionary<int, AtomicObjectBuilderMethod<LabelText>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific type default value builders.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<LabelText> Builders = new AtomicObjectBuilderDictionary<LabelText>(GetBuilders());

            #endregion private

            #region public

            /// <summary>
            /// Builds an instance of the mapped type from an element.
            /// </summary>
            /// <param name="element">The element to convert.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <param name="defaultValueFunction">An optional function to return a default value.</param>
            /// <param name="errorRecord">A record of any exceptions encountered during deserialization.</param>
            /// <returns>An instance of the mapped type.</returns>
            public static LabelText BuildObject(XElement element, int version, System.Func<LabelText> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // The defaultValueFunction argument is ignored.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds an instance of the mapped type from an element.
            /// </summary>
            /// <param name="element">The element to convert.</param>
            /// <param name="errorRecord">A record of any exceptions encountered during deserialization.</param>
            /// <returns>An instance of the mapped type.</returns>
            private static LabelText Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // A null propertyOrder leaves the read order to AtomicReader.
                return AtomicReader.BuildObject<LabelText>(element, version: 1, errorRecord, null);
            }

            #endregion public
        }
    }
}
