/*
 * Properties panel model for a set of circle entities, labelled with the circle header and image.
 * It hands the same entity list to the base class and to a ConsolidatedCircleGeometry, which it
 * exposes as Geometry.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedCircleProperties : ConsolidatedElementProperties
    {
        public ConsolidatedCircleProperties(IEditor editor, List<Entity> entities)
            : base(editor, entities)
        {
            Geometry = new ConsolidatedCircleGeometry(editor, entities);
        }

        public override string Header => Resources.CirclePropertiesLabel;
        public override string ImageName => "Circle";
        public override ConsolidatedElementGeometry Geometry { get; }
    }
}
