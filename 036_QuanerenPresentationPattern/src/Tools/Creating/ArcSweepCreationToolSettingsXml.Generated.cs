/*
 * Serializes ArcSweepCreationToolSettings to an XElement and reads it back, and AtomicBuilder and
 * AtomicReader do all of the real work. Writing and reading each keep a private static table that
 * maps a version number to a per-version method. The public entry points pass that table along
 * with the requested version. The version-1 methods call the helpers with the version fixed at 1.
 * Constants.V0001 names the IsCounterClockwise element.
 */
using System;
using System.Collections.Generic;
    using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public static partial class ArcSweepCreationToolSettingsXml
    {
        public static partial class ElementBuilder
        {
            private static Dictionary<Int32, AtomicElementBuilderMethod<ArcSweepCreationToolSettings>> GetBuilders()
            {
                return new Dictionary<Int32, AtomicElementBuilderMethod<ArcSweepCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static XElement BuildElement(XName name, ArcSweepCreationToolSettings data, Int32 version)
            {
                return AtomicBuilder.BuildElement<ArcSweepCreationToolSettings>(Builders, name, data, version);
            }

            private static IEnumerable<XElement> Build0001(ArcSweepCreationToolSettings data)
            {
                return AtomicBuilder.BuildPropertyElements<ArcSweepCreationToolSettings>(data, 1);
            }

            /// <summary>
            /// The static field initializer runs before any static method of ElementBuilder
            /// executes. So BuildElement never sees this table unset, even though the field is
            /// declared last.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<ArcSweepCreationToolSettings> Builders = new AtomicElementBuilderDictionary<ArcSweepCreationToolSettings>(GetBuilders());
        }
        public static partial class ObjectBuilder
        {
            private static Dictionary<Int32, AtomicObjectBuilderMethod<ArcSweepCreationToolSettings>> GetBuilders()
            {
                // The method group Build0001 is converted to an AtomicObjectBuilderMethod
                // delegate, so its parameters and return type have to match that delegate type.
                return new Dictionary<Int32, AtomicObjectBuilderMethod<ArcSweepCreationToolSettings>>
                {
                    {1, Build0001},
                };
            }

            public static ArcSweepCreationToolSettings BuildObject(XElement element, Int32 version, Func<ArcSweepCreationToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<ArcSweepCreationToolSettings>(Builders, element, version, errorRecord);
            }

            private static ArcSweepCreationToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Passes the fixed version 1 and the same error record it received.
                return AtomicReader.BuildObject<ArcSweepCreationToolSettings>(element, 1, errorRecord);
            }

            private static readonly AtomicObjectBuilderDictionary<ArcSweepCreationToolSettings> Builders = new AtomicObjectBuilderDictionary<ArcSweepCreationToolSettings>(GetBuilders());
        }


        public static partial class Constants
        {
            public static partial class V0001
            {
                public static readonly XName IsCounterClockwise = XName.Get("IsCounterClockwise");
            }
        }
    }
}
