using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using D2DEllipse = SharpDX.Direct2D1.Ellipse;
using D2DEllipseGeometry = SharpDX.Direct2D1.EllipseGeometry;
using D2DGeometry = SharpDX.Direct2D1.Geometry;
using D2DTransformedGeometry = SharpDX.Direct2D1.TransformedGeometry;

namespace Quaneren.Presentation.Core.Rendering.Builders {
	/// <summary>
	/// Builds circle geometry and the size thresholds below which a circle is skipped.
	/// </summary>
	public static class CircleBuilder {
		public static readonly float AlternateElementLevel0 = 1.0f;
		/// <summary>
		/// Fiducials use half the normal threshold, so they stay visible at smaller screen sizes
		/// than plain circles.
		/// </summary>
		public static readonly float AlternateElementLevel0ForFiducial = 0.5f;

		public static D2DGeometry Make(Vector2 center, float radius) {
			return new D2DEllipseGeometry(ResourceManager.Direct2DFactory, new D2DEllipse(center, radius, radius));
		}

		public static D2DGeometry Make(CircleEntity entity) {
			var radius = (float)entity.Radius;
			var center = entity.Center.ToVector2();
			return new D2DEllipseGeometry(ResourceManager.Direct2DFactory, new D2DEllipse(center, radius, radius));
		}

		private static AlternateElement GetAlternateElementLevel0(CircleEntity entity) {

			// At the most detailed level, render a simple bypass element to just not render anything
			var bypass = new BypassElement();
			// Threshold is inversely proportional to radius; for example radius 2 gives 0.5 and
			// radius 0.5 gives 2.
			var threshold = AlternateElementLevel0 / (float)entity.Radius;
			return new AlternateElement(bypass, threshold);
		}

		public static IEnumerable<AlternateElement> BuildAlternateElements(CircleEntity entity, Matrix3x2 transform) {

			// AlternateElements are in order of decreasing level of detail:
			// Level 0 skips rendering altogether if the desired visible size of the feature is too small
			yield return GetAlternateElementLevel0(entity);
		}

		public static IEnumerable<AlternateElement> BuildAlternateElementsForFiducial(float radius) {
			var bypass = new BypassElement();
			// A zero radius gives an infinite threshold.
			var threshold = AlternateElementLevel0ForFiducial / radius;
			yield return new AlternateElement(bypass, threshold);
		}
	}
}
