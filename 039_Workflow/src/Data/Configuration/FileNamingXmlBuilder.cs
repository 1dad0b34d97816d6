/*
 * Writes a FileNaming object to XML by picking a builder method from a table keyed by format
 * version. Version 1, the only registered entry, produces the object's version-1 property
 * elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    public static class FileNamingXmlBuilder
    {
        static readonly AtomicElementBuilderDictionary<FileNaming> Builders =
            new AtomicElementBuilderDictionary<FileNaming>(GetBuilders());

        static Dictionary<int, AtomicElementBuilderMethod<FileNaming>> GetBuilders()
        {
            var builders = new Dictionary<int, AtomicElementBuilderMethod<FileNaming>>();
            // Supporting another format version means adding its number and method here; a version
            // with no entry has no builder in this table.
            builders.Add(1, Build0001);

            return builders;
        }

        public static XElement BuildElement(XName name, FileNaming data, int version)
        {
            // The version chooses the builder; the element itself is named by the caller.
            return AtomicBuilder.BuildElement(Builders, name, data, version);
        }

        static IEnumerable<XElement> Build0001(FileNaming data)
        {
            return AtomicBuilder.BuildPropertyElements(data, 1);
        }
    }
}
