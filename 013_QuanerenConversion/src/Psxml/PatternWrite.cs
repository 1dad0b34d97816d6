using System.Xml;
using Quaneren.Core;

namespace Quaneren.Conversion.Psxml
{
    /// <summary>
    /// Writes one pattern element of a project file, with the children PatternRead looks for.
    /// </summary>
    public class PatternWrite
    {
        private readonly DomWriter _domWriter;
        private readonly PsxmlStringWriter _stringWriter;
        private readonly PsxmlVectorWriter _vectorWriter;
        private readonly PsxmlScalarWriter _scalarWriter;
        private readonly ProjectToPsxmlEntities _entityWriter;

        public PatternWrite(DomWriter domWriter)
        {
            _domWriter = domWriter;
            _stringWriter = new PsxmlStringWriter(domWriter);
            _vectorWriter = new PsxmlVectorWriter(domWriter);
            _scalarWriter = new PsxmlScalarWriter(domWriter);
            _entityWriter = new ProjectToPsxmlEntities(domWriter);
        }

        /// <summary>
        /// The id goes into the "n" attribute, by which materials and nests refer to the pattern.
        /// Entities of a type without a converter are left out.
        /// </summary>
        public void Write(XmlElement root, Pattern pattern, string id)
        {
            var patternTag = _domWriter.AddPsxmlTag(root, "pattern");
            _domWriter.AddAttribute(patternTag, "n", id);
            _stringWriter.AddDataTag(patternTag, pattern.Name, "name");
            _vectorWriter.AddDataTag(patternTag, pattern.Location, "pos");
            _scalarWriter.AddDataTagWithDefault(patternTag, pattern.Rotation, 0d, "rot");
            if (pattern.PerimeterType == PerimeterType.Derived)
            {
                var attribTag = _domWriter.AddPsxmlTag(patternTag, "attrib");
                _domWriter.AddPsxmlTag(attribTag, "perim");
            }

            foreach (var entity in pattern.Entities)
            {
                if (_entityWriter.ConversionDictionary.TryGetValue(entity.GetType(), out var convert))
                {
                    convert(patternTag, entity);
                }
            }
        }
    }
}
