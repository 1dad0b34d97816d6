/*
 * The property-panel model for a selection of Bezier elements. The editor and entities go to the
 * base class, and Geometry wraps the same list in a ConsolidatedBezierGeometry, which throws if
 * any entity is not a Bezier.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ConsolidatedBezierProperties : ConsolidatedElementProperties
    {
        public ConsolidatedBezierProperties(IEditor editor, List<Entity> entities)
            : base(editor, entities)
        {
            Geometry = new ConsolidatedBezierGeometry(editor, entities);
        }

        public override string Header => Core.Properties.Resources.BezierPropertiesLabel;

        public override string ImageName => "Bezier";

        public override ConsolidatedElementGeometry Geometry { get; }
    }
}
