/*
 * Writes a Group as a psxml group tag under the given root, using the child names that GroupRead
 * looks up. The patterns tag holds one guid data tag per item, in Items order.
 */
using System;
using System.Xml;
using Quaneren.Core;

namespace Quaneren.Conversion.Psxml
{
    public class GroupWrite
    {
        private readonly DomWriter _domWriter;
        private readonly PsxmlGuidWriter _guidWriter;
        private readonly PsxmlColorWriter _colorWriter;
        private readonly PsxmlStringWriter _stringWriter;

        public GroupWrite(DomWriter domWriter)
        {
            _domWriter = domWriter;
            _guidWriter = new PsxmlGuidWriter(_domWriter);
            _colorWriter = new PsxmlColorWriter(_domWriter);
            _stringWriter = new PsxmlStringWriter(_domWriter);
        }

        public void Write(XmlElement root, Group group)
        {
            var groupTag = _domWriter.AddPsxmlTag(root, "group");
            _stringWriter.AddDataTag(groupTag, group.Name, "name");
            _stringWriter.AddDataTag(groupTag, group.ProjectionLabel, "projection label");
            _guidWriter.AddDataTag(groupTag, group.Id, "id");
            _colorWriter.AddDataTag(groupTag, group.Color, "color");
            var patternsTag = _domWriter.AddPsxmlTag(groupTag, "patterns");
            foreach (Guid guid in group.Items)
            {
                // Item tags are added without an explicit data name, unlike the named fields
                // above.
                _guidWriter.AddDataTag(patternsTag, guid);
            }
        }
    }
}
