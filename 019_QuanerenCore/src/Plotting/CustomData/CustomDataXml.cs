using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting.CustomData
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="CustomDataTemplate"/> type.
    /// </summary>
    public static class CustomDataXml
    {
        /// <summary>
        /// Defines the element builder methods for the <see cref="CustomDataTemplate"/> type.
        /// </summary>
        public static class Builder
        {
            #region private

            /// <summary>
            /// Gets a dictionary of version-specific element builder methods.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<CustomDataTemplate>> GetBuilders()
            {
                // A version number maps to its writer. Adding a version here needs a matching
                // reader entry in the Reader class.
                return new Dictionary<int, AtomicElementBuilderMethod<CustomDataTemplate>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific XElement builder methods.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<CustomDataTemplate> Builders = new AtomicElementBuilderDictionary<CustomDataTemplate>(GetBuilders());

            #endregion private

            #region public

            /// <summary>
            /// Builds an XML element.
            /// </summary>
            /// <param name="name">The root element name.</param>
            /// <param name="data">The data to be serialized.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <returns>The XML element for the specified version configuration.</returns>
            public static XElement BuildElement(XName name, CustomDataTemplate data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds an XML element from a list of type instances.
            /// </summary>
            /// <param name="name">The root element name.</param>
            /// <param name="data">a collection of type instances to be serialized.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <returns>The XML element for the specified version configuration.</returns>
            public static XElement BuildFromList(XName name, List<CustomDataTemplate> data, int version)
            {
                // Each child element is named after its item's runtime type name. A null item
                // would throw.
                return new XElement(name,
                    from p in data select BuildElement(p.GetType().Name, p, version));
            }

            /// <summary>
            /// Builds an XML element for the object.
            /// </summary>
            /// <param name="data">The data being serialized.</param>
            /// <returns>An enumeration of sub-element properties.</returns>
            private static IEnumerable<XElement> Build0001(CustomDataTemplate data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1, null);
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
            private static Dictionary<int, AtomicObjectBuilderMethod<CustomDataTemplate>> GetBuilders()
            {
                // Keys mirror the Builder dictionary, so every written version stays readable.
                return new Dictionary<int, AtomicObjectBuilderMethod<CustomDataTemplate>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific type default value builders.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<CustomDataTemplate> Builders = new AtomicObjectBuilderDictionary<CustomDataTemplate>(GetBuilders());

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
            public static CustomDataTemplate BuildObject(XElement element, int version, System.Func<CustomDataTemplate> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // The defaultValueFunction argument is ignored.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds an instance of the mapped type from an element.
            /// </summary>
            /// <param name="element">The element to convert.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <param name="defaultValueFunction">An optional function to return a default value.</param>
            /// <param name="errorRecord">A record of any exceptions encountered during deserialization.</param>
            /// <returns>An instance of the mapped type.</returns>
            public static System.Collections.Generic.List<CustomDataTemplate> BuildList(XElement element, int version, System.Func<System.Collections.Generic.List<CustomDataTemplate>> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // Every child element is read as a template in document order, whatever its name.
                // No children gives an empty list.
                return (from e in element.Elements()
                        select BuildObject(e, version, defaultValueFunction: null, errorRecord: errorRecord)).ToList();
            }

            /// <summary>
            /// Builds an instance of the mapped type from an element.
            /// </summary>
            /// <param name="element">The element to convert.</param>
            /// <param name="errorRecord">A record of any exceptions encountered during deserialization.</param>
            /// <returns>An instance of the mapped type.</returns>
            private static CustomDataTemplate Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<CustomDataTemplate>(element, version: 1, errorRecord, null);
            }

            #endregion public
        }

        /// <summary>
        /// Defines the XML constants for each supported version of the <see cref="CustomDataTemplate"/> type.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Defines constants for version 1.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// The property name.
                /// </summary>
                public static readonly XName Name = XName.Get(nameof(Name));

                /// <summary>
                /// The property default value.
                /// </summary>
                public static readonly XName DefaultValue = XName.Get(nameof(DefaultValue));

                /// <summary>
                /// The required property setting.
                /// </summary>
                public static readonly XName IsRequired = XName.Get(nameof(IsRequired));
            }
        }
    }
}
