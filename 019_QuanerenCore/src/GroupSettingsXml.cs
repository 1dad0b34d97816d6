using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

using Quaneren.Core.Serialization;

namespace Quaneren.Core
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="GroupSettings"/> type.
    /// </summary>
    public static class GroupSettingsXml
    {
        /// <summary>
        /// Defines the element builder methods for a specific type and builder configuration.
        /// </summary>
        public static class ElementBuilder
        {
            #region private

            /// <summary>
            /// Gets a dictionary of version-specific element builder methods.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<GroupSettings>> GetBuilders()
            {
                // Each key is a format version number, and the value is the method that writes
                // that version. A new format version needs a new entry here and a matching entry
                // in the object builder dictionary, or files written in that version cannot be
                // read back.
                return new Dictionary<int, AtomicElementBuilderMethod<GroupSettings>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific XElement builder methods.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<GroupSettings> Builders = new AtomicElementBuilderDictionary<GroupSettings>(GetBuilders());

            #endregion private

            #region public

            /// <summary>
            /// Builds an XML element.
            /// </summary>
            /// <param name="name">The root element name.</param>
            /// <param name="data">The data to be serialized.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <returns>The XML element for the specified version configuration.</returns>
            public static XElement BuildElement(XName name, GroupSettings data, int version)
            {
                // Choosing the builder for the version, and any fallback when the version has no
                // entry, is left to AtomicBuilder.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Builds an XML element from a list of type instances.
            /// </summary>
            /// <param name="name">The root element name.</param>
            /// <param name="data">a collection of type instances to be serialized.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <returns>The XML element for the specified version configuration.</returns>
            public static XElement BuildFromList(XName name, IEnumerable<GroupSettings> data, int version)
            {
                // Each child element is named after the runtime type of its item, not after
                // GroupSettings, so a derived instance is written under its own class name. A null
                // item in the sequence would throw at GetType.
                return new XElement(name,
                    from p in data select BuildElement(p.GetType().Name, p, version));
            }

            /// <summary>
            /// Builds an XML element for the object.
            /// </summary>
            /// <param name="data">The data being serialized.</param>
            /// <returns>An enumeration of sub-element properties.</returns>
            private static IEnumerable<XElement> Build0001(GroupSettings data)
            {
                // Passing a null override map leaves the choice of property elements to
                // AtomicBuilder's reflection over the instance.
                return AtomicBuilder.BuildPropertyElements(data, 1, overrideMap: null);
            }

            #endregion public
        }

        /// <summary>
        /// Defines the builder methods for a specific type and builder configuration.
        /// </summary>
        public static class ObjectBuilder
        {
            #region private

            /// <summary>
            /// Gets a dictionary of version-specific default value builders.
            /// </summary>
            private static Dictionary<int, AtomicObjectBuilderMethod<GroupSettings>> GetBuilders()
            {
                // Keys must match the element builder versions above, so that every version that
                // can be written can also be read.
                return new Dictionary<int, AtomicObjectBuilderMethod<GroupSettings>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific type default value builders.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<GroupSettings> Builders = new AtomicObjectBuilderDictionary<GroupSettings>(GetBuilders());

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
            public static GroupSettings BuildObject(XElement element, int version, System.Func<GroupSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // The defaultValueFunction argument is accepted but never passed on, so a caller's
                // default has no effect here.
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
            public static ObservableCollection<GroupSettings> BuildList(XElement element, int version, System.Func<ObservableCollection<GroupSettings>> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // Children are read in document order, one object per child element, whatever the
                // child's name. An element with no children gives an empty collection.
                return new ObservableCollection<GroupSettings>
                (
                    from e in element.Elements()
                    select BuildObject(e, version, defaultValueFunction: null, errorRecord: errorRecord)
                );
            }

            /// <summary>
            /// Builds an instance of the mapped type from an element.
            /// </summary>
            /// <param name="element">The element to convert.</param>
            /// <param name="errorRecord">A record of any exceptions encountered during deserialization.</param>
            /// <returns>An instance of the mapped type.</returns>
            private static GroupSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // A null override map leaves the property reads to AtomicReader.
                return AtomicReader.BuildObject<GroupSettings>(element, version: 1, errorRecord, overrideMap: null);
            }

            #endregion public
        }

        /// <summary>
        /// Defines the XML constants for each supported version of the <see cref="GroupSettings"/> type.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Defines constants for version 1.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// The Name.
                /// </summary>
                public static readonly XName Name = XName.Get(nameof(Name));

                /// <summary>
                /// The ProjectionLabel.
                /// </summary>
                public static readonly XName ProjectionLabel = XName.Get(nameof(ProjectionLabel));

                /// <summary>
                /// The Color.
                /// </summary>
                public static readonly XName Color = XName.Get(nameof(Color));
            }
        }
    }
}
