/*
 * Reads a FileNaming object from XML by choosing a reader method by format version. Version 1 is
 * the only entry and rebuilds the object from its version-1 property elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    public static class FileNamingXmlReader
    {
        static readonly AtomicObjectBuilderDictionary<FileNaming> Builders =
            new AtomicObjectBuilderDictionary<FileNaming>(GetBuilders());

        static Dictionary<int, AtomicObjectBuilderMethod<FileNaming>> GetBuilders()
        {
            var builders = new Dictionary<int, AtomicObjectBuilderMethod<FileNaming>>();
            builders.Add(1, Build0001);

            return builders;
        }

        /// <summary>
        /// defaultValue is a factory here rather than a ready object, but it is not forwarded to
        /// AtomicReader.BuildObject.
        /// </summary>
        public static FileNaming BuildObject(XElement element, int version, Func<FileNaming> defaultValue, AtomicErrorRecord errorRecord)
        {
            return AtomicReader.BuildObject(Builders, element, version, errorRecord);
        }

        static FileNaming Build0001(XElement element, AtomicErrorRecord errorRecord)
        {
            // Reads every version-1 property of FileNaming from the element's children.
            return AtomicReader.BuildObject<FileNaming>(element, 1, errorRecord);
        }
    }
}
