/*
 * Supplies the ellipse properties panel with its header and image name. It creates its
 * EllipseGeometry on the first read of Geometry and reuses that instance afterwards.
 */
using System.Reflection;
using VisualEntityVisual = Quaneren.Presentation.Core.VisualModel.EntityVisual;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Ellipse {
	[Obfuscation(Exclude = true)]
	public class EllipseProperties : BaseProperties {
		EllipseGeometry _geometry;

		public EllipseProperties(IToolHost host, VisualEntityVisual visual) : base(host, visual) { }

		public override string Header => Resources.EllipsePropertiesLabel;
		public override string ImageName => "Ellipse";

		public override Geometry Geometry => _geometry ?? (_geometry = new EllipseGeometry(Host, Visual));
	}
}
