using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Quaneren.Core.Plotting.CustomData;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting.LabelPrinting
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="LabelBarcode"/> type.
    /// </summary>
    public static class LabelBarcodeXml
    {
        /// <summary>
        /// Defines constants for the <see cref="LabelBarcode"/> type.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// The element name.
            /// </summary>
            public static readonly XName Root = XName.Get("LabelBarcode");

            /// <summary>
            /// Defines constants for version 1.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// The source of text for the bar-code.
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
                /// The width.
                /// </summary>
                public static readonly XName Width = XName.Get(nameof(Width));
            }
        }

        /// <summary>
        /// Defines the element builder methods for the <see cref="LabelBarcode"/> type.
        /// </summary>
        public static class Builder
        {
            #region private

            /// <summary>
            /// Gets a dictionary of version-specific element builder methods.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<LabelBarcode>> GetBuilders()
            {
                // This version table must match the one in Reader.
                return new Dictionary<int, AtomicElementBuilderMethod<LabelBarcode>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific XElement builder methods.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<LabelBarcode> Builders = new AtomicElementBuilderDictionary<LabelBarcode>(GetBuilders());

            #endregion private

            #region public

            /// <summary>
            /// Builds an XML element.
            /// </summary>
            /// <param name="name">The root element name.</param>
            /// <param name="data">The data to be serialized.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <returns>The XML element for the specified version configuration.</returns>
            public static XElement BuildElement(XName name, LabelBarcode data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds an XML element for the object.
            /// </summary>
            /// <param name="data">The data being serialized.</param>
            /// <returns>An enumeration of sub-element properties.</returns>
            private static IEnumerable<XElement> Build0001(LabelBarcode data)
            {
                // A null builder leaves the selection of property elements to AtomicBuilder.
                return AtomicBuilder.BuildPropertyElements<LabelBarcode>(data, 1, null);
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
            private static Dictionary<int, AtomicObjectBuilderMethod<LabelBarcode>> GetBuilders()
            {
                // Keys mirror the Builder dictionary versions.
                return new Dictionary<int, AtomicObjectBuilderMethod<LabelBarcode>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific type default value builders.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<LabelBarcode> Builders = new AtomicObjectBuilderDictionary<LabelBarcode>(GetBuilders());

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
            public static LabelBarcode BuildObject(XElement element, int version, System.Func<LabelBarcode> defaultValueFunction, AtomicErrorRecord errorRecord)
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
            private static LabelBarcode Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // A null propertyOrder leaves the read order to AtomicReader.
                return AtomicReader.BuildObject<LabelBarcode>(element, version: 1, errorRecord, null);
            }

            #endregion public
        }
    }
}
