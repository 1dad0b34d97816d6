/*
 * Converts CadShotMobileSettings to and from XML elements through tables keyed by format version.
 * Builder maps version 1 to Build0001, which passes the settings to
 * AtomicBuilder.BuildPropertyElements, and BuildElement hands that table and the requested version
 * to AtomicBuilder.BuildElement. Reader mirrors this with its own version table and AtomicReader.
 * Its BuildObject falls back to a caller-supplied default when nothing is produced. Constants
 * holds the element name used for version 1.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

// ReSharper disable InconsistentNaming

namespace Quaneren.Common.UI.CadShotMobile
{
    public static class CadShotMobileSettingsXml
    {
        public static class Builder
        {
            /// <summary>
            /// Keys are format version numbers; adding a version means an entry here and, to read
            /// it back, a matching one in Reader's table.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<CadShotMobileSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<CadShotMobileSettings>>
                            {
                                { 1, Build0001 }
                            };
            }

            public static XElement BuildElement(XName name, CadShotMobileSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(CadShotMobileSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1, null);
            }

            /// <summary>
            /// Created once, on first use of Builder, from the table GetBuilders returns.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<CadShotMobileSettings> Builders =
                new AtomicElementBuilderDictionary<CadShotMobileSettings>(GetBuilders());
        }

        public static class Reader
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<CadShotMobileSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<CadShotMobileSettings>>
                       {
                           { 1, Build0001 }
                       };
            }

            public static CadShotMobileSettings BuildObject(XElement element, int version,
                Func<CadShotMobileSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                CadShotMobileSettings result = AtomicReader.BuildObject(Builders, element, version, errorRecord);
                // A null result from AtomicReader yields defaultValueFunction's value, or null
                // when no function was given.
                return result ?? (defaultValueFunction == null ? null : defaultValueFunction());
            }

            private static CadShotMobileSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<CadShotMobileSettings>(element, 1, errorRecord, null);
            }

            private static readonly AtomicObjectBuilderDictionary<CadShotMobileSettings> Builders =
                new AtomicObjectBuilderDictionary<CadShotMobileSettings>(GetBuilders());
        }

        public static class Constants
        {
            public static class V0001
            {
                /// <summary>
                /// Element name for the HideUnlockDialog value in version 1 of the format.
                /// </summary>
                public static readonly System.Xml.Linq.XName HideUnlockDialog =
                    System.Xml.Linq.XName.Get("HideUnlockDialog");
            }
        }
    }
}
