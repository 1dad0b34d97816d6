/*
 * Describes a printable label as a size plus a list of elements. Static descriptors tell the
 * serialization layer how version 1 of the XML format reads and writes each field. Each descriptor
 * names its private field, a default, and the reader and builder methods to use.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting.LabelPrinting
{
    public class LabelTemplate
    {
        private LabelTemplateSize _size = SizeDefault;
        private List<LabelElement> _elements = new List<LabelElement>();

        public LabelTemplateSize Size
        {
            get { return _size; }
            set { _size = value; }
        }

        public List<LabelElement> Elements
        {
            get { return _elements; }
            set { _elements = value; }
        }

        /// <summary>
        /// Elements are cloned one by one, so the copy's list can change independently; Size is
        /// assigned directly, not cloned.
        /// </summary>
        public LabelTemplate Clone()
        {
            return new LabelTemplate
            {
                Elements = _elements.Select(e => e.Clone()).ToList(),
                Size = _size
            };
        }

        public static readonly LabelTemplateSize SizeDefault = new LabelTemplateSize();

        public static readonly AtomicElement<LabelTemplateSize> SizeElement = new AtomicElement<LabelTemplateSize>(
            "_size", SizeDefault,
            new AtomicVersion<LabelTemplateSize>(
                1,
                LabelTemplateXml.Constants.V0001.Size,
                LabelTemplateSizeXml.Reader.BuildObject,
                LabelTemplateSizeXml.Builder.BuildElement
            ));

        public static readonly AtomicElement<List<LabelElement>> ElementsElement =
            new AtomicElement<List<LabelElement>>(
                "_elements", () => new List<LabelElement>(),
                new AtomicVersion<List<LabelElement>>(
                    1,
                    LabelTemplateXml.Constants.V0001.Elements,
                    LabelTemplateXml.Reader.BuildList,
                    LabelTemplateXml.Builder.BuildFromList
                ));
    }
}
