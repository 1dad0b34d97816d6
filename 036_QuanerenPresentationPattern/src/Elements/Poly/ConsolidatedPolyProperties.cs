/*
 * Model for the properties panel of a group of polyline entities. It passes the editor and
 * entities unchanged to the consolidated base class, supplies the polyline header text and image
 * name, and returns null for Geometry.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Poly
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedPolyProperties : ConsolidatedElementProperties
    {
        public ConsolidatedPolyProperties(IEditor editor, List<Entity> entities)
            : base(editor, entities)
        {
        }

        public override string Header => Resources.PolylinePropertiesLabel;
        public override string ImageName => "Polyline";
        public override ConsolidatedElementGeometry Geometry => null;
    }
}
