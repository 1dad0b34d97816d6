/*
 * Property-panel model for one line entity. The base class gets the editor and the entity, and
 * Geometry is a LineGeometry over the same entity, which throws unless it is a LineEntity. Header
 * comes from resources, and ImageName is the fixed string "Line".
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Line
{
    [Obfuscation(Exclude = true)]
    public class LineProperties : ElementProperties
    {
        #region constructors
        public LineProperties(IEditor editor, Entity  entity) : base (editor, entity)
        {
            Geometry = new LineGeometry(editor, entity);
        }
        #endregion constructors
        #region properties
        public override   string          Header    => Resources.LinePropertiesLabel;
        public override   string          ImageName => "Line";
        public override   ElementGeometry Geometry  { get; }
        #endregion properties
    }
}
