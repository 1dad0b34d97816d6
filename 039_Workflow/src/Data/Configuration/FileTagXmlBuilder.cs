/*
 * Writes any FileTag to XML by testing its runtime type against the four tag classes and passing
 * it to that class's version table. BuildList wraps a sequence of tags in one element and names
 * each child after the tag's class name, which is what FileTagXmlReader compares against when
 * reading back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    public static class FileTagXmlBuilder
    {
        public static XElement BuildElement(XName name, FileTag data, int version)
        {
            // The type tests run in order, and as also matches subclasses, so a type derived from
            // one of these tags would be written by that tag's builder.
            var tag = data as DateTag;

            if (tag != null)
            {
                var dateTime = tag;
                return AtomicBuilder.BuildElement(DateTagXmlBuilder.Builders, name, dateTime, version);
            }

            var orderTag = data as OrderTag;

            if (orderTag != null)
            {
                var order = orderTag;
                return AtomicBuilder.BuildElement(OrderTagXmlBuilder.Builders, name, order, version);
            }

            var materialIdTag = data as MaterialIdTag;

            if (materialIdTag != null)
            {
                var materialId = materialIdTag;
                return AtomicBuilder.BuildElement(MaterialIdTagXmlBuilder.Builders, name, materialId, version);
            }

            var materialNameTag = data as MaterialNameTag;

            if (materialNameTag != null)
            {
                var materialName = materialNameTag;
                return AtomicBuilder.BuildElement(MaterialNameTagXmlBuilder.Builders, name, materialName, version);
            }

            // Reached by any other FileTag subclass and also by null data, since every as cast
            // then yields null.
            throw new ArgumentOutOfRangeException(nameof(data));
        }

        public static XElement BuildList(XName name, IEnumerable<FileTag> data, int version)
        {
            // Each child is named by GetType().Name, so a DateTag becomes a DateTag element. The
            // XElement constructor enumerates the sequence at once, so an unknown tag throws here.
            return new XElement(name, data.Select(p => BuildElement(p.GetType().Name, p, version)));
        }
    }
}
