/*
 * Rebuilds FileTag objects from XML by matching each element's local name against the class names
 * of the four tag types and calling that type's reader. BuildList reads every child of an element
 * in document order into a new list, passing the same version and error record to each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    public static class FileTagXmlReader
    {
        public static FileTag BuildObject(
            XElement element,
            int version,
            FileTag defaultValue,
            AtomicErrorRecord errorRecord)
        {
            // Only LocalName is compared, ordinally and case-sensitively, so namespaces are
            // ignored.
            if (element.Name.LocalName == typeof (DateTag).Name)
                return DateTagXmlReader.BuildObject(element, version, null, errorRecord);

            if (element.Name.LocalName == typeof (OrderTag).Name)
                return OrderTagXmlReader.BuildObject(element, version, null, errorRecord);

            if (element.Name.LocalName == typeof (MaterialIdTag).Name)
                return MaterialIdTagXmlReader.BuildObject(element, version, null, errorRecord);

            if (element.Name.LocalName == typeof (MaterialNameTag).Name)
                return MaterialNameTagXmlReader.BuildObject(element, version, null, errorRecord);

            // An unrecognised element throws instead of being skipped, so a single unknown child
            // makes the whole BuildList call fail.
            throw new ArgumentOutOfRangeException(nameof(element));
        }

        public static List<FileTag> BuildList(XElement element, int version, Func<List<FileTag>> defaultValueFunction,
            AtomicErrorRecord errorRecord)
        {
            // defaultValueFunction is not used; an element with no children yields an empty list.
            return element.Elements().Select(e => BuildObject(e, version, null, errorRecord)).ToList();
        }
    }
}
