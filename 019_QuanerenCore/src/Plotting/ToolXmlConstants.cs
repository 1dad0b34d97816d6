using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Defines XML methods and types for the <see cref="ToolReference"/> type.
    /// </summary>
    public static class ToolReferenceXml
    {
        public static class ElementBuilder
        {
            /// <summary>
            /// Gets a dictionary of version-specific element builder methods.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<ToolReference>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<ToolReference>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific XElement builder methods.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<ToolReference> Builders = new AtomicElementBuilderDictionary<ToolReference>(GetBuilders());

            /// <summary>
            /// Builds an XML element.
            /// </summary>
            /// <param name="name">The root element name.</param>
            /// <param name="data">The data to be serialized.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <returns>The XML element for the specified version configuration.</returns>
            public static XElement BuildElement(XName name, ToolReference data, int version)
            {
                // An unknown version falls back to the last entry in the dictionary. With a single
                // entry that is always version 1. With more entries, the result depends on the
                // dictionary's enumeration order, not on which key is highest.
                int builderVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;

                // The version actually used is written as an attribute, so a reader can pick the
                // matching object builder even when the requested version was replaced.
                var versionAttribute = new XAttribute("Version", builderVersion);

                var builder = Builders[builderVersion];

                // The version attribute comes before the property sub-elements, and the
                // sub-elements are produced by the builder chosen for that version.
                return new XElement(name: name, versionAttribute, builder(data));
            }

            /// <summary>
            /// Builds an XML element for the object.
            /// </summary>
            /// <param name="data">The data being serialized.</param>
            /// <returns>An enumeration of sub-element properties.</returns>
            private static IEnumerable<XElement> Build0001(ToolReference data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1, null);
            }
        }

        public static class ObjectBuilder
        {
            /// <summary>
            /// Gets a dictionary of version-specific default value builders.
            /// </summary>
            private static Dictionary<int, AtomicObjectBuilderMethod<ToolReference>> GetBuilders()
            {
                // Version 1 is the only readable format. It must stay in step with the element
                // builder dictionary above.
                return new Dictionary<int, AtomicObjectBuilderMethod<ToolReference>>
                {
                    { 1, Build0001 },
                };
            }

            /// <summary>
            /// An immutable dictionary of version-specific type default value builders.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<ToolReference> Builders = new AtomicObjectBuilderDictionary<ToolReference>(GetBuilders());

            /// <summary>
            /// Builds an instance of the mapped type from an element.
            /// </summary>
            /// <param name="element">The element to convert.</param>
            /// <param name="version">The XML configuration version to use.</param>
            /// <param name="defaultValueFunction">An optional function to return a default value.</param>
            /// <param name="errorRecord">A record of any exceptions encountered during deserialization.</param>
            /// <returns>An instance of the mapped type.</returns>
            public static ToolReference BuildObject(XElement element, int version, System.Func<ToolReference> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // The defaultValueFunction argument is not passed on.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Builds an instance of the mapped type from an element.
            /// </summary>
            /// <param name="element">The element to convert.</param>
            /// <param name="errorRecord">A record of any exceptions encountered during deserialization.</param>
            /// <returns>An instance of the mapped type.</returns>
            private static ToolReference Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<ToolReference>(element, version: 1, errorRecord, null);
            }
        }
        /// <summary>
        /// Defines the XML constants for each supported version of the <see cref="ToolReference"/> type.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Defines constants for version 1.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// The tool process type.
                /// </summary>
                public static readonly XName ProcessType = XName.Get("ProcessType");

                /// <summary>
                /// The index in the tools list.
                /// </summary>
                public static readonly XName Index = XName.Get("Index");
            }
        }
    }
    public static class ToolXmlConstants
    {
        #region public

        /// <summary>
        /// Defines the XML constants for each supported version of the <see cref="Tool"/> type.
        /// </summary>
        public static class V0001
        {
            #region public

            /// <summary>
            /// The tool process type.
            /// </summary>
            public static readonly XName ProcessType = XName.Get("ProcessType");

            /// <summary>
            /// The tool identifier.
            /// </summary>
            public static readonly XName Id = XName.Get("Id");

            /// <summary>
            /// The tool name.
            /// </summary>
            public static readonly XName Name = XName.Get("Name");

            /// <summary>
            /// The tool color.
            /// </summary>
            public static readonly XName Color = XName.Get("Color");

            /// <summary>
            /// The tool remap.
            /// </summary>
            public static readonly XName Remap = XName.Get("Remap");

            /// <summary>
            /// The tool mount constraint.
            /// </summary>
            public static readonly XName ToolMountConstraint = XName.Get("ToolMountConstraint");

            /// <summary>
            /// The tool mount-point offset override.
            /// </summary>
            public static readonly XName MountPointOffsetOverride = XName.Get("MountPointOffsetOverride");

            /// <summary>
            /// The tool mount-point X offset.
            /// </summary>
            public static readonly XName MountPointOffsetX = XName.Get("MountPointOffsetX");

            /// <summary>
            /// The tool mount-point Y offset.
            /// </summary>
            public static readonly XName MountPointOffsetY = XName.Get("MountPointOffsetY");

            #endregion public
        }

        #endregion public
    }
}
