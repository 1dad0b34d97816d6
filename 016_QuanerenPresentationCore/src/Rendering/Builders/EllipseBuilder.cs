using System;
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
	public static class EllipseBuilder {
		public static readonly float AlternateElementLevel0 = 0.8f;

		/// <summary>
		/// Rotation is in the units Matrix3x2.Rotation takes, applied about the centre so the
		/// ellipse turns in place.
		/// </summary>
		public static D2DGeometry Make(Vector2 center, float a, float b, float rotation) {

			// Compute the Matrix Transformation that describes the user-specified rotation
			var rotationTransform = Matrix3x2.Translation(-center)
					* Matrix3x2.Rotation(rotation)
					* Matrix3x2.Translation(center);

			// The ellipse is built axis aligned with radii a and b, then rotated as a transformed
			// geometry.
			return new D2DTransformedGeometry(ResourceManager.Direct2DFactory, new D2DEllipseGeometry(ResourceManager.Direct2DFactory, new D2DEllipse(center, a, b)), rotationTransform);
		}

		public static D2DGeometry Make(EllipseEntity entity) {
			return Make(entity.Center.ToVector2(), (float)entity.A, (float)entity.B, (float)entity.Rotation);
		}

		private static AlternateElement GetAlternateElementLevel0(EllipseEntity entity) {

			// At the most detailed level, render a simple bypass element to just not render anything
			var bypass = new BypassElement();
			// Uses the larger semi-axis, so a long thin ellipse stays visible as long as its long
			// side is big enough; for example a 4 by 1 ellipse gives 0.2.
			var threshold = AlternateElementLevel0 / (float)Math.Max(entity.A, entity.B);
			return new AlternateElement(bypass, threshold);
		}

		public static IEnumerable<AlternateElement> BuildAlternateElements(EllipseEntity entity, Matrix3x2 transform) {

			// AlternateElements are in order of decreasing level of detail:
			// Level 0 skips rendering altogether if the desired visible size of the feature is too small
			yield return GetAlternateElementLevel0(entity);
		}
	}
}
