/*
 * Converts AutonestSettings to and from XML through tables keyed by format version. Builder maps a
 * version to a method that writes the property elements, and Reader maps a version to a method
 * that rebuilds the object. Both tables register only version 1, and each version 1 method hands
 * off to the generic Atomic helpers with version 1. The element layout therefore comes from those
 * helpers rather than from this class. Constants holds the element names for version 1.
 */
using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quaneren.Nesting.Settings
{
    public static class AutonestSettingsXml
    {
        public static class Builder
        {
            /// <summary>
            /// Built once from the dictionary that GetBuilders returns; supporting a new format
            /// version means adding an entry there.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<AutonestSettings> Builders =
                    new AtomicElementBuilderDictionary<AutonestSettings>(GetBuilders());

            private static Dictionary<int, AtomicElementBuilderMethod<AutonestSettings>> GetBuilders() =>
                    new Dictionary<int, AtomicElementBuilderMethod<AutonestSettings>>
                    {
                        {1, Build0001}
                    };

            /// <summary>
            /// The version argument picks which registered method produces the child elements.
            /// </summary>
            public static XElement BuildElement(XName name, AutonestSettings data, int version) =>
                    AtomicBuilder.BuildElement(Builders, name, data, version);

            private static IEnumerable<XElement> Build0001(AutonestSettings data) {
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        public static class Reader
        {
            private static readonly AtomicObjectBuilderDictionary<AutonestSettings> Builders =
                    new AtomicObjectBuilderDictionary<AutonestSettings>(GetBuilders());

            private static Dictionary<int, AtomicObjectBuilderMethod<AutonestSettings>> GetBuilders() =>
                    new Dictionary<int, AtomicObjectBuilderMethod<AutonestSettings>>
                    {
                        {1, Build0001}
                    };

            /// <summary>
            /// Dispatches on version through the Builders table and passes errorRecord along to
            /// AtomicReader.
            /// </summary>
            public static AutonestSettings BuildObject(
                    XElement element,
                    int version,
                    Func<AutonestSettings> defaultValueFunction,
                    AtomicErrorRecord errorRecord) {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            private static AutonestSettings Build0001(XElement element, AtomicErrorRecord errorRecord) {
                return AtomicReader.BuildObject<AutonestSettings>(element, 1, errorRecord);
            }
        }

        public static class Constants
        {
            /// <summary>
            /// Element names for format version 1.
            /// </summary>
            public static class V0001
            {
                public static readonly XName WindowLocation = XName.Get("WindowLocation");
                public static readonly XName MaximumDuration = XName.Get("MaximumDuration");
                public static readonly XName SelectedMaximumDurationUnits = XName.Get("SelectedMaximumDurationUnits");
            }
        }
    }
}
