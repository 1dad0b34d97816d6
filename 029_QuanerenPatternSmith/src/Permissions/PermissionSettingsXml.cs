/*
 * Converts PermissionSettings to and from XML through two tables keyed by version number.
 * ObjectBuilder maps version 1 to a reader method, and it passes that table, the element, the
 * requested version and an error record to AtomicReader. ElementBuilder maps version 1 to a writer
 * method, and it passes its table, the element name, the data and the version to AtomicBuilder.
 * Both version-1 methods defer to the generic property-based helpers with the literal 1.
 * Constants.V0001 holds the XNames for version 1: nine permission flags and three password-related
 * names.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.PatternSmith.Permissions
{
    public static class PermissionSettingsXml
    {
        public static class ObjectBuilder
        {
            /// <summary>
            /// Created once, on first use of ObjectBuilder, from GetBuilders; a version that is
            /// missing from this table has no reader method here.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<PermissionSettings> Builders =
                new AtomicObjectBuilderDictionary<PermissionSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<PermissionSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<PermissionSettings>>
                       {
                           {1, Build0001}
                       };
            }

            /// <summary>
            /// Forwards this table to AtomicReader, together with the caller's element, version and
            /// errorRecord.
            /// </summary>
            public static PermissionSettings BuildObject(XElement element, int version, Func<PermissionSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Version-1 reader: it passes the element, the literal 1 and errorRecord to the
            /// generic AtomicReader overload.
            /// </summary>
            private static PermissionSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<PermissionSettings>(element, 1, errorRecord);
            }
        }

        public static class ElementBuilder
        {
            /// <summary>
            /// Writer table, also built once on first use; it registers the same version numbers as
            /// the reader table, so XML written for version 1 has a matching reader.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<PermissionSettings> Builders =
                new AtomicElementBuilderDictionary<PermissionSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<PermissionSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<PermissionSettings>>
                {
                    {1, Build0001}
                };
            }

            public static XElement BuildElement(XName name, PermissionSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Writes version 1 by emitting property elements through AtomicBuilder with the
            /// literal 1.
            /// </summary>
            private static IEnumerable<XElement> Build0001(PermissionSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        public static class Constants
        {
            public static class V0001
            {
                public static readonly XName AllowProjectSaving = XName.Get("AllowProjectSaving");
                public static readonly XName AllowEditingPatterns = XName.Get("AllowEditingPatterns");
                public static readonly XName AllowAddingPatterns = XName.Get("AllowAddingPatterns");
                public static readonly XName AllowRemovingPatterns = XName.Get("AllowRemovingPatterns");
                public static readonly XName AllowChangingPatternLocation = XName.Get("AllowChangingPatternLocation");
                public static readonly XName AllowNestingPatterns = XName.Get("AllowNestingPatterns");
                public static readonly XName AllowChangingCopyProperties = XName.Get("AllowChangingCopyProperties");
                public static readonly XName AllowChangingNestProperties = XName.Get("AllowChangingNestProperties");
                public static readonly XName AllowProActiveSettings = XName.Get("AllowProActiveSettings");
                /// <summary>
                /// The three password entries use short element names rather than names that match
                /// their fields.
                /// </summary>
                public static readonly XName UsePassword = XName.Get("P0");
                public static readonly XName PasswordHash = XName.Get("P1");
                public static readonly XName PasswordSalt = XName.Get("P2");
            }
        }
    }
}
