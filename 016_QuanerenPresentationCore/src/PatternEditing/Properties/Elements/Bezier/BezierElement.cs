/*
 * Exposes a Bezier entity to the element list as a label, a count of its control points and an
 * error flag.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Bezier {
	[Obfuscation(Exclude = true)]
	public class BezierElement : BaseElement {
		readonly BezierEntity _entity;

		public BezierElement(IToolHost host, BezierEntity entity) : base(host, entity) {
			_entity = entity;
		}

		public override string ImageName => "Bezier";

		public string Name => Resources.Bezier;
		public string Details => $"{_entity.ControlPoints.Count()} {Resources.ControlPoints}";

		/// <summary>
		/// The flag is Visible below four control points, so three points show it and four or more
		/// hide it. Count() walks the sequence on every read.
		/// </summary>
		public override Visibility ErrorsVisibility => _entity.ControlPoints.Count() < 4 ? Visibility.Visible : Visibility.Collapsed;
	}
}
