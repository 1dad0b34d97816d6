/*
 * Builds a Group from one psxml group element, filling each field from its named child or keeping
 * a default. Defaults are name "Group", projection label "1", a fresh random id and a default
 * colour. Pattern ids come from p:patterns/p:guid, so the namespace manager must define the p
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Quaneren.Core;

namespace Quaneren.Conversion.Psxml
{
    public class GroupRead
    {
        private readonly PsxmlGuidReader _guidReader;
        private readonly PsxmlStringReader _stringReader;
        private readonly PsxmlColorReader _colorReader;
        private readonly XmlNamespaceManager _namespaceManager;

        public GroupRead(DomReader domReader, XmlNamespaceManager nameSpaceMgr)
        {
            _guidReader = new PsxmlGuidReader(domReader);
            _stringReader = new PsxmlStringReader(domReader);
            _colorReader = new PsxmlColorReader(domReader);

            _namespaceManager = nameSpaceMgr;
        }

        public Group Read(XmlElement groupElement)
        {
            var name = "Group";
            _stringReader.GetNamedOrDefaultChild(groupElement, ref name, "name");
            var projLabel = "1";
            _stringReader.GetNamedOrDefaultChild(groupElement, ref projLabel, "projection label");
            // A group with no id child gets a new Guid on every read, so its id is not stable
            // across loads.
            var id = Guid.NewGuid();
            _guidReader.GetNamedOrDefaultChild(groupElement, ref id, "id");
            var color = new HSLColor();
            _colorReader.GetNamedOrDefaultChild(groupElement, ref color, "color");
            var guids = new List<Guid>();
            var patternGuids = groupElement.SelectNodes("p:patterns/p:guid", _namespaceManager);
            if (patternGuids != null)
            {
                foreach (XmlElement piece in patternGuids)
                {
                    // Starts as Empty so entries the guid reader cannot fill are dropped rather
                    // than added as Empty ids.
                    var guid = Guid.Empty;
                    _guidReader.GetNamedOrDefaultChild(piece, ref guid, "guid");
                    if (guid != Guid.Empty)
                    {
                        guids.Add(guid);
                    }
                }
            }
            // Don't worry too much about the reading, objects we can't read won't fail.
            return new Group(id, name, projLabel, color, guids);
        }
    }
}
