using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

using Quaneren.Core.Plotting.CustomData;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting.LabelPrinting
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="LabelTemplate"/> type.
    /// </summary>
    public static class LabelTemplateXml
    {
        /// <summary>
        /// Defines constants for the <see cref="LabelTemplate"/> type.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Defines constants for version 1.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// The label elements.
                /// </summary>
                public static readonly XName Elements = XName.Get(nameof(Elements));

                /// <summary>
                /// The size of the label.
                /// </summary>
                public static readonly XName Size = XName.Get(nameof(Size));
            }
        }

        /// <summary>
        /// Defines the element builder methods for the <see cref="LabelTemplate"/> type.
        /// </summary>
        public static class Builder
        {
            #region private

            /// <summary>
            /// Gets a dictionary of version-specific element builder methods.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<LabelTemplate>> GetBuilders()
            {
                // This version table must match the one in Reader.
                return new Dictionary<int, AtomicElementBuilderMethod<LabelTemplate>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific XElement builder methods.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<LabelTemplate> Builders = new AtomicElementBuilderDictionary<LabelTemplate>(GetBuilders());

            #endregion private

            #region public

            /// <summary>
            /// Builds an XML element.
            /// </summary>
            /// <param name="name">The root element name.</param>
            /// <param name="data">The data to be serialized.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <returns>The XML element for the specified version configuration.</returns>
            public static XElement BuildElement(XName name, LabelTemplate data, int version)
            {
                // Version selection is left to AtomicBuilder.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds an XML element for the object.
            /// </summary>
            /// <param name="data">The data being serialized.</param>
            /// <returns>An enumeration of sub-element properties.</returns>
            private static IEnumerable<XElement> Build0001(LabelTemplate data)
            {
                // A null builder means AtomicBuilder picks the property elements by itself.
                return AtomicBuilder.BuildPropertyElements<LabelTemplate>(data, 1, null);
            }

            /// <summary>
            /// Builds an XML element from a list of type instances.
            /// </summary>
            /// <param name="name">The root element name.</param>
            /// <param name="data">a collection of type instances to be serialized.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <returns>The XML element for the specified version configuration.</returns>
            public static XElement BuildFromList(XName name, List<LabelElement> data, int version)
            {
                // The list is mixed: each item is written under its own type's root name, so the
                // reader can tell the item types apart. List order is kept.
                return new XElement(name,
                    from p in data select BuildListElement(p, version));
            }

            /// <summary>
            /// Builds an XML element for a single label element.
            /// </summary>
            /// <param name="element">The label element to be serialized.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <returns>The XML element for the label element.</returns>
            private static XElement BuildListElement(LabelElement element, int version)
            {
                // Writing dispatches on the runtime type, and reading dispatches on the element
                // name. A new LabelElement subtype must be added both here and in ReadListElement.
                switch (element)
                {
                    case LabelText text:
                        return LabelTextXml.Builder.BuildElement(LabelTextXml.Constants.Root, text, version);
                    case LabelBarcode barCode:
                        return LabelBarcodeXml.Builder.BuildElement(LabelBarcodeXml.Constants.Root, barCode, version);
                    default:
                        // When a debugger is attached it stops here before the exception is
                        // thrown.
                        Debugger.Break();
                        // A null element reaches this branch, because type patterns do not match
                        // null, and then throws a NullReferenceException at GetType.
                        throw new System.ArgumentOutOfRangeException("data", $"Unsupported element type {element.GetType().FullName}");
                }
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
            private static Dictionary<int, AtomicObjectBuilderMethod<LabelTemplate>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<LabelTemplate>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific type default value builders.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<LabelTemplate> Builders = new AtomicObjectBuilderDictionary<LabelTemplate>(GetBuilders());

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
            public static LabelTemplate BuildObject(XElement element, int version, System.Func<LabelTemplate> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds an instance of the mapped type from an element.
            /// </summary>
            /// <param name="element">The element to convert.</param>
            /// <param name="errorRecord">A record of any exceptions encountered during deserialization.</param>
            /// <returns>An instance of the mapped type.</returns>
            private static LabelTemplate Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<LabelTemplate>(element, version: 1, errorRecord, null);
            }

            /// <summary>
            /// Builds an instance of the mapped type from an element.
            /// </summary>
            /// <param name="element">The element to convert.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <param name="defaultValueFunction">An optional function to return a default value.</param>
            /// <param name="errorRecord">A record of any exceptions encountered during deserialization.</param>
            /// <returns>An instance of the mapped type.</returns>
            public static List<LabelElement> BuildList(XElement element, int version, System.Func<List<LabelElement>> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // Items are read in document order. An empty Elements element gives an empty list.
                // Any unrecognised child stops the whole list with an exception.
                return (from e in element.Elements()
                        select ReadListElement(e, version, errorRecord)).ToList();
            }

            /// <summary>
            /// Builds a single label element from an element.
            /// </summary>
            /// <param name="e">The element to convert.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <param name="errorRecord">A record of any exceptions encountered during deserialization.</param>
            /// <returns>The label element.</returns>
            private static LabelElement ReadListElement(XElement e, int version, AtomicErrorRecord errorRecord)
            {
                // Element names are compared exactly, so a child must carry the same root name
                // that BuildListElement wrote.
                if (e.Name == LabelTextXml.Constants.Root)
                {
                    return LabelTextXml.Reader.BuildObject(e, version, null, errorRecord);
                }

                if (e.Name == LabelBarcodeXml.Constants.Root)
                {
                    return LabelBarcodeXml.Reader.BuildObject(e, version, null, errorRecord);
                }

                // When a debugger is attached it stops here before the exception is thrown.
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                throw new System.ArgumentOutOfRangeException("element", $"Unsupported element name {e.Name}");
            }

            #endregion public
        }
    }
}
