/*
 * Property panel model for one circle. The base class receives the editor and entity, and a
 * CircleGeometry built from the same entity becomes the Geometry section. The header text and
 * image key are fixed.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Pattern;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    [Obfuscation(Exclude = true)]
    public class CircleProperties : ElementProperties
    {
        public CircleProperties(IEditor editor, Entity entity)
            : base(editor, entity)
        {
            // CircleGeometry throws ArgumentNullException when the entity is not a CircleEntity,
            // so constructing these properties for any other entity fails here.
            Geometry = new CircleGeometry(editor, entity);
        }

        public override string Header
        {
            get { return Resources.CirclePropertiesLabel; }
        }

        public override string ImageName
        {
            get { return "Circle"; }
        }

        public override ElementGeometry Geometry { get; }
    }
}
