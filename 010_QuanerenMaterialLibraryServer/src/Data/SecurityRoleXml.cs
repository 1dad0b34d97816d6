using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.MaterialLibrary.Server.Data
{
    #region SecurityRoleXml Auto Generated

    /// <summary>
    /// This is an auto generated file (see goo in elements definitions).
    /// NOTE: For derived classes, place attributes that are read or written before other elements so
    /// that attributes will be known when elements are read.
    /// </summary>
    public static class SecurityRoleXml
    {
        #region Constants

        public static class Constants
        {
            public static readonly XName Version = XName.Get("Version");

            public static class V0001
            {
                public static readonly XName Name = XName.Get("Name");
                public static readonly XName Rights = XName.Get("Rights");
            }
        }

        #endregion

        #region ElementBuilder

        public static class ElementBuilder
        {
            /// <summary>
            /// Built once, on the first use of this class, from the version table below.
            /// </summary>
            private static AtomicElementBuilderDictionary<SecurityRole> Builders { get; } = new AtomicElementBuilderDictionary<SecurityRole>(GetBuilders());

            #region Builders Per Version

            /// <summary>
            /// Get the cumulative builders for all versions.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<SecurityRole>> GetBuilders()
            {
                // Each entry maps a file version to the builder that writes it; add new versions
                // here.
                return new Dictionary<int, AtomicElementBuilderMethod<SecurityRole>>
                {
                    {1, Build0001}
                };
            }

            #endregion

            #region Build (and finalization)

            /// <summary>
            /// Build necessary elements based on the origional object and its version.
            /// </summary>
            /// <param name="name">The name of the returned element.</param>
            /// <param name="data">The original object.</param>
            /// <param name="version">The version of the returned element (if this doesn't match the data version, keys will be dropped or defaulted and new keys added set to their default values).</param>
            /// <returns>The built element.</returns>
            public static XElement BuildElement(XName name, SecurityRole data, int version)
            {
                // An unknown version falls back to the last builder in the table, and the version
                // attribute records the one used.
                var builderVersion = (Builders.ContainsKey(version)) ? version : Builders.Last().Key;
                var versionAttribute = new XAttribute(Constants.Version, builderVersion);
                var builder = Builders[builderVersion];
                return new XElement(name, versionAttribute, builder(data));
            }

            /// <summary>
            /// Writes one child per role, named after its runtime type. An empty list gives an
            /// empty parent element, and order is kept.
            /// </summary>
            public static XElement BuildFromList(XName name, List<SecurityRole> data, int version)
            {
                return new XElement(
                    name,
                    data.Select(p => BuildElement(p.GetType().Name, p, version)));
            }

            private static IEnumerable<XElement> Build0001(SecurityRole data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }

            #endregion
        }

        #endregion

        #region ObjectBuilder

        public static class ObjectBuilder
        {
            /// <summary>
            /// Built once, on the first use of this class, from the version table below.
            /// </summary>
            private static AtomicObjectBuilderDictionary<SecurityRole> Builders { get; } = new AtomicObjectBuilderDictionary<SecurityRole>(GetBuilders());

            #region Builders Per Version

            /// <summary>
            /// Get the cumulative builders for all versions.
            /// </summary>
            private static Dictionary<int, AtomicObjectBuilderMethod<SecurityRole>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<SecurityRole>>
                {
                    {1, Build0001}
                };
            }

            #endregion

            #region BuildObject (and finalization)

            /// <summary>
            /// Build an object based on element and version.
            /// </summary>
            /// <param name="element">The element to build from.</param>
            /// <param name="version">The version of element.</param>
            /// <param name="defaultValueFunction">Method that returns the default if element is not found.</param>
            /// <param name="errorRecord">Records any errors</param>
            /// <returns>The built object.</returns>
            public static SecurityRole BuildObject(XElement element, int version, System.Func<SecurityRole> defaultValueFunction,
                AtomicErrorRecord errorRecord)
            {
                // defaultValueFunction is not used; reading errors go to errorRecord.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            public static List<SecurityRole> BuildList(XElement element, int version, System.Func<List<SecurityRole>> defaultValueFunction,
                AtomicErrorRecord errorRecord)
            {
                // Every child is read as one role, whatever its element name.
                var children = element.Elements();
                // A null default is passed for each item, and all items are read with the parent's
                // version.
                return new List<SecurityRole>(children.Select(e => BuildObject(e, version, null, errorRecord)));
            }

            private static SecurityRole Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<SecurityRole>(element, 1, errorRecord);
            }

            #endregion
        }

        #endregion
    }

    #endregion
}
