using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using D2DGeometry = SharpDX.Direct2D1.Geometry;
using D2DGeometryGroup = SharpDX.Direct2D1.GeometryGroup;

namespace Quaneren.Presentation.Core.Rendering.Builders {
	public static class FontBuilder {
		public static readonly float AlternateElementLevel0 = 1.5f;
		public static readonly float AlternateElementLevel1 = 10;

		public static D2DGeometry Make(FontEntity entity) {
			// Primitives with no geometry are dropped so that no null entries reach the geometry
			// group.
			var geometries = entity.AbsolutePrimitives.Select(p => GeometryBuilders.Get(p, null, Matrix3x2.Identity)).Where(g => g != null).ToArray();
			return new D2DGeometryGroup(ResourceManager.Direct2DFactory, SharpDX.Direct2D1.FillMode.Winding, geometries);
		}

		/// <summary>
		/// For example a height of 3 gives a threshold of 0.5.
		/// </summary>
		private static AlternateElement GetAlternateElementLevel0(FontEntity entity) {

			// At the most detailed level, render a simple bypass element to just not render anything
			var bypass = new BypassElement();
			var threshold = AlternateElementLevel0 / (float)entity.Height;
			return new AlternateElement(bypass, threshold);
		}

		private static AlternateElement GetAlternateElementLevel1(FontEntity entity, Matrix3x2 transform) {

			// At this level only a bounding box of the entity is going to be rendered
			var primitive = new RectangleElement(rectangle: entity.GetBounds().ToRectangleF(), transform: transform);
			// Level 1 is 10 over height against 1.5 over height for level 0, so the box appears
			// across a wide range before the text is skipped.
			var threshold = AlternateElementLevel1 / (float)entity.Height;
			return new AlternateElement(primitive, threshold);
		}

		public static IEnumerable<AlternateElement> BuildAlternateElements(FontEntity entity, Matrix3x2 transform) {

			// AlternateElements are in order of decreasing level of detail:
			// Level 0 skips rendering altogether if the desired visible size of the feature is too small
			yield return GetAlternateElementLevel0(entity);

			// Level 1 renders a simple bounding box of the entity if the desired visible size of the feature is too small
			yield return GetAlternateElementLevel1(entity, transform);
		}
	}
}
