/*
 * Supplies the circle properties panel with its header and image name. It creates its
 * CircleGeometry on the first read of Geometry and returns that same instance afterwards.
 */
using System.Reflection;
using VisualEntityVisual = Quaneren.Presentation.Core.VisualModel.EntityVisual;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Circle {
	[Obfuscation(Exclude = true)]
	public class CircleProperties : BaseProperties {
		CircleGeometry _geometry;

		public CircleProperties(IToolHost host, VisualEntityVisual visual) : base(host, visual) { }

		public override string Header => Resources.CirclePropertiesLabel;
		public override string ImageName => "Circle";

		public override Geometry Geometry => _geometry ?? (_geometry = new CircleGeometry(Host, Visual));
	}
}
