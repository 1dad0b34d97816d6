using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server
{
    #region DefaultMaterialGroupXml Auto Generated

    /// <summary>
    /// This is an auto generated file (see goo in elements definitions).
    /// NOTE: For derived classes, place attributes that are read or written before other elements so
    /// that attributes will be known when elements are read.
    /// </summary>
    public static class DefaultMaterialGroupXml
    {
        #region Constants

        /// <summary>
        /// Element names for one default group entry, grouped by file version.
        /// </summary>
        public static class Constants
        {
            public static readonly XName Version = XName.Get("Version");

            public static class V0001
            {
                public static readonly XName ComputerName = XName.Get("ComputerName");
                public static readonly XName GroupPath = XName.Get("GroupPath");
            }
        }

        #endregion

        #region ElementBuilder

        public static class ElementBuilder
        {
            /// <summary>
            /// Built once, on the first use of this class, from the version table below.
            /// </summary>
            private static AtomicElementBuilderDictionary<DefaultMaterialGroup> Builders { get; } = new AtomicElementBuilderDictionary<DefaultMaterialGroup>(GetBuilders());

            #region Builders Per Version

            /// <summary>
            /// Get the cumulative builders for all versions.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<DefaultMaterialGroup>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<DefaultMaterialGroup>>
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
            public static XElement BuildElement(XName name, DefaultMaterialGroup data, int version)
            {
                // An unknown version falls back to the last builder in the table, and the version
                // attribute records the one used.
                var builderVersion = (Builders.ContainsKey(version)) ? version : Builders.Last().Key;
                var versionAttribute = new XAttribute(Constants.Version, builderVersion);
                var builder = Builders[builderVersion];
                return new XElement(name, versionAttribute, builder(data));
            }

            /// <summary>
            /// Writes one child per item, named after the item's runtime type. An empty list gives
            /// an empty parent element. A null item throws in GetType.
            /// </summary>
            public static XElement BuildFromList(XName name, IList<DefaultMaterialGroup> data, int version)
            {
                // Items keep their list order in the XML.
                return new XElement(
                    name,
                    data.Select(p => BuildElement(p.GetType().Name, p, version)));
            }

            private static IEnumerable<XElement> Build0001(DefaultMaterialGroup data)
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
            private static AtomicObjectBuilderDictionary<DefaultMaterialGroup> Builders { get; } = new AtomicObjectBuilderDictionary<DefaultMaterialGroup>(GetBuilders());

            #region Builders Per Version

            /// <summary>
            /// Get the cumulative builders for all versions.
            /// </summary>
            private static Dictionary<int, AtomicObjectBuilderMethod<DefaultMaterialGroup>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<DefaultMaterialGroup>>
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
            public static DefaultMaterialGroup BuildObject(XElement element, int version, System.Func<DefaultMaterialGroup> defaultValueFunction,
                AtomicErrorRecord errorRecord)
            {
                // defaultValueFunction is not used here; a missing or bad element is handled by
                // AtomicReader and errorRecord.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            public static List<DefaultMaterialGroup> BuildList(XElement element, int version, System.Func<List<DefaultMaterialGroup>> defaultValueFunction,
                AtomicErrorRecord errorRecord)
            {
                // Every child element is read as one group, whatever its name, so the parent must
                // hold only group entries.
                var children = element.Elements();
                // The same version is used for every child, and each child gets a null default.
                return new List<DefaultMaterialGroup>(children.Select(e => BuildObject(e, version, null, errorRecord)));
            }

            /// <summary>
            /// Same as BuildList, but returns an observable collection for the UI to bind to.
            /// </summary>
            public static System.Collections.ObjectModel.ObservableCollection<DefaultMaterialGroup> BuildObservableCollection(XElement element, int version, System.Func<System.Collections.ObjectModel.ObservableCollection<DefaultMaterialGroup>> defaultValueFunction,
                AtomicErrorRecord errorRecord)
            {
                var children = element.Elements();
                return new System.Collections.ObjectModel.ObservableCollection<DefaultMaterialGroup>(children.Select(e => BuildObject(e, version, null, errorRecord)));
            }

            private static DefaultMaterialGroup Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<DefaultMaterialGroup>(element, 1, errorRecord);
            }

            #endregion
        }

        #endregion
    }

    #endregion
}
