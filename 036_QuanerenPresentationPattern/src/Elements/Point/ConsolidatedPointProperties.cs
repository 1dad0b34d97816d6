/*
 * Property panel model for a selection of several point entities at once. The base class receives
 * the editor and the entity list, and one ConsolidatedPointGeometry built from the same list
 * becomes the Geometry section. The header text and the "Points" image key are fixed.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Pattern;
using System.Collections.Generic;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedPointProperties : ConsolidatedElementProperties
    {
        public ConsolidatedPointProperties(IEditor editor, List<Entity> entities)
            : base(editor, entities)
        {
            // The whole list is handed to a single geometry object, not to one object per entity.
            Geometry = new ConsolidatedPointGeometry(editor, entities);
        }

        public override string Header
        {
            get { return Resources.PointPropertiesLabel; }
        }

        public override string ImageName
        {
            get { return "Points"; }
        }

        public override ConsolidatedElementGeometry Geometry { get; }
    }
}
