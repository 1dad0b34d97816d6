/*
 * Property panel model for a polyline. It wraps a PolylineGeometry and passes on the previous
 * panel's geometry when that panel was also a polyline panel, so the chosen segment and the
 * preview setting carry over. Editing is enabled only when the polyline has at least two points.
 */
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Polyline
{
    [Obfuscation(Exclude = true)]
    public class PolylineProperties : BaseProperties
    {
        private readonly PolylineGeometry _geometry;

        public PolylineProperties(IToolHost host, EntityVisual visual, object previousContent)
            : base(host, visual)
        {
            _geometry = new PolylineGeometry(Host, Visual, (previousContent as PolylineProperties)?.Geometry);
        }

        public override string Header => Quaneren.Presentation.Core.Properties.Resources.PolylinePropertiesLabel;

        public override string ImageName => "Polyline";

        public override Geometry Geometry => _geometry;

        public override bool IsEnabled => ((PolyEntity) Visual.Entity).Points.Count() > 1;
    }
}
