/*
 * Property-panel model for a selection of arcs. Header and icon key are fixed, and the geometry
 * section is a ConsolidatedArcGeometry built from the same entity list handed to the base.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedArcProperties : ConsolidatedElementProperties
    {
        public ConsolidatedArcProperties(IEditor editor, List<Entity> entities)
            : base(editor, entities)
        {
            // Any non-arc entity in the list makes this constructor throw, because
            // ConsolidatedArcGeometry casts every entity to ArcEntity.
            Geometry = new ConsolidatedArcGeometry(editor, entities);
        }

        public override string Header
        {
            get { return Resources.ArcPropertiesLabel; }
        }

        public override string ImageName
        {
            get { return "Arc"; }
        }

        public override ConsolidatedElementGeometry Geometry { get; }
    }
}
