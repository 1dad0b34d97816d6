/*
 * Exposes a circle entity to the element list as a label, its radius and an error flag tied to the
 * circle handle builder's minimum radius.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.GeometryBuilders.Conics;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using System.Reflection;
using System.Windows;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Circle {
	[Obfuscation(Exclude = true)]
	public class CircleElement : BaseElement {
		readonly CircleEntity _entity;

		public CircleElement(IToolHost host, CircleEntity entity) : base(host, entity) {
			_entity = entity;
		}

		public override string ImageName => "Circle";

		public string Name => Resources.Circle;
		/// <summary>
		/// F3 prints three decimals, so a radius of 2.5 reads as 2.500 followed by the radius
		/// label.
		/// </summary>
		public string Details => $"{_entity.Radius:F3} {Resources.Radius}";

		public override Visibility ErrorsVisibility => _entity.Radius < CircleHandleBuilder.MinimumRadius ? Visibility.Visible : Visibility.Collapsed;
	}
}
