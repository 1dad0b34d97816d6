/*
 * Writes PlotPriorityToolSettings to an XElement and reads it back through two nested builder
 * classes. ElementBuilder resolves the version itself: it picks a table entry, stamps the element
 * with a Version attribute and fills it with that entry's output. ObjectBuilder instead forwards
 * its version-keyed table to AtomicReader. Both tables hold only version 1, built once from
 * GetBuilders, and Constants lists the version-1 XName values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Quaneren.Presentation.Pattern.Tools.Optimizing
{
    public static class PlotPriorityToolSettingsXml
    {
        public static class ElementBuilder
        {
            private static Dictionary<int, AtomicElementBuilderMethod<PlotPriorityToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<PlotPriorityToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static XElement BuildElement(XName name, PlotPriorityToolSettings data, int version)
            {
                // A requested version missing from the table falls back to the last entry the
                // table yields; with only key 1 registered, a request for 5 gives builderVersion
                // 1.
                var builderVersion = Builders.ContainsKey(version) ? version : Builders.Last().Key;
                // The attribute records the version actually used, not the one requested, so the
                // output states the layout it holds.
                var versionAttribute = new XAttribute("Version", builderVersion);
                var builder = Builders[builderVersion];
                // The new element carries the Version attribute and then the child elements
                // returned by the chosen builder.
                return new XElement(name, versionAttribute, builder(data));
            }
            private static IEnumerable<XElement> Build0001(PlotPriorityToolSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
            static readonly AtomicElementBuilderDictionary<PlotPriorityToolSettings> Builders = new AtomicElementBuilderDictionary<PlotPriorityToolSettings>(GetBuilders());
        }
        public static class ObjectBuilder
        {
            private static Dictionary<int, AtomicObjectBuilderMethod<PlotPriorityToolSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<PlotPriorityToolSettings>>
                {
                    {
                        1, Build0001
                    }
                };
            }
            public static PlotPriorityToolSettings BuildObject(XElement element, int version, Func<PlotPriorityToolSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }
            private static PlotPriorityToolSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads layout 1, matching this method's key in the reader table.
                return AtomicReader.BuildObject<PlotPriorityToolSettings>(element, 1, errorRecord);
            }
            static readonly AtomicObjectBuilderDictionary<PlotPriorityToolSettings> Builders = new AtomicObjectBuilderDictionary<PlotPriorityToolSettings>(GetBuilders());
        }
        public static class Constants
        {
            public static class V0001
            {
                public static readonly XName ToolMode = XName.Get("ToolMode");
                public static readonly XName IsShowingElementDirection = XName.Get("IsShowingElementDirection");
            }
        }
    }
}
