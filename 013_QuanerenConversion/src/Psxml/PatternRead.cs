using System;
using System.Xml;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Conversion.Psxml
{
    /// <summary>
    /// Reads one pattern element of a project file: its name, position, rotation, perimeter kind
    /// and its entities in document order.
    /// </summary>
    public class PatternRead
    {
        private readonly DomReader _domReader;
        private readonly XmlNamespaceManager _namespaceManager;
        private readonly ImportLayers _importLayers;
        private readonly PsxmlStringReader _stringReader;
        private readonly PsxmlVectorReader _vectorReader;
        private readonly PsxmlScalarReader _scalarReader;
        private readonly PsxmlToProjectEntities _entityReader;

        public PatternRead(DomReader domReader, XmlNamespaceManager nameSpaceMgr, ImportLayers importLayers)
        {
            _domReader = domReader;
            _namespaceManager = nameSpaceMgr;
            _importLayers = importLayers;
            _stringReader = new PsxmlStringReader(domReader);
            _vectorReader = new PsxmlVectorReader(domReader);
            _scalarReader = new PsxmlScalarReader(domReader);
            _entityReader = new PsxmlToProjectEntities(domReader);
        }

        /// <summary>
        /// Entity elements are read in the order they appear; unknown elements are skipped. A
        /// perim element under attrib marks a derived perimeter, otherwise the perimeter is the box.
        /// Returns null when the pattern holds no entity that could be read.
        /// </summary>
        public Pattern Read(XmlElement patternElement)
        {
            var name = "";
            _stringReader.GetNamedOrDefaultChild(patternElement, ref name, "name");
            var location = Point2d.Zero;
            _vectorReader.GetNamedOrDefaultChild(patternElement, ref location, "pos");
            var rotation = 0d;
            _scalarReader.GetNamedOrDefaultChild(patternElement, ref rotation, "rot");
            var perimeterType = patternElement.SelectSingleNode("p:attrib/p:perim", _namespaceManager) != null
                ? PerimeterType.Derived
                : PerimeterType.Box;

            var entities = new EntityCollection();
            var psxmlNamespace = _namespaceManager.LookupNamespace("p");
            foreach (XmlNode node in patternElement.ChildNodes)
            {
                if (!(node is XmlElement entityElement) || entityElement.NamespaceURI != psxmlNamespace)
                {
                    continue;
                }

                if (_entityReader.ConversionDictionary.TryGetValue(entityElement.LocalName, out var convert))
                {
                    convert(entityElement, entities, _importLayers);
                }
            }

            if (entities.Count == 0)
            {
                _domReader.LogError(patternElement, "pattern", "no entities could be read for pattern \"{0}\".", name);
                return null;
            }

            _domReader.AddToCounter("pat", 1);
            return new Pattern(entities, Guid.Empty, perimeterType, PerimeterOptions.OnlyContinuous, Pattern.DefaultConstraints,
                Pattern.DefaultExtendedPatternProperties, location, rotation, name, false);
        }
    }
}
