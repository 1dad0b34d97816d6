/*
 * Supplies the properties panel for a Bezier group entity: a localized header, an icon name, and a
 * BezierGroupGeometry that the panel exposes for editing the entity's curves.
 */
using System.Reflection;
using Quaneren.Core;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.BezierGroup
{
    [Obfuscation(Exclude = true)]
    public class BezierGroupProperties : BaseProperties
    {
        private readonly BezierGroupGeometry _geometry;

        public BezierGroupProperties(IToolHost host, EntityVisual visual, object previousContent) :
            base(host, visual)
        {
            // The previous panel's geometry is passed on when that panel was also Bezier group
            // properties, so the new geometry can keep its selected curve and preview setting.
            _geometry = new BezierGroupGeometry(Host, Visual, (previousContent as BezierGroupProperties)?.Geometry);
        }

        public override string Header
        {
            get { return Resources.BezierPropertiesLabel; }
        }

        public override string ImageName
        {
            get { return "Bezier"; }
        }

        public override Geometry Geometry
        {
            get { return _geometry; }
        }
    }
}
