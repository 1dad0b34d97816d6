/*
 * Turns a barcode entity into render descriptions. The first is a QR bitmap generated from the
 * entity's text, drawn in a square of side Height centred on the entity and rotated about that
 * centre. When PrintWithText is set, a second description holds the entity's vector primitives as
 * one winding-filled geometry group. Each description carries lazily built alternate elements
 * whose thresholds are a constant divided by the height.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Media.Imaging;
using Quaneren.Core.Imaging;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using WICBitmap = SharpDX.WIC.Bitmap;
using WICBitmapAlphaChannelOption = SharpDX.WIC.BitmapAlphaChannelOption;
using D2DBitmap = SharpDX.Direct2D1.Bitmap;
using D2DGeometry = SharpDX.Direct2D1.Geometry;
using D2DGeometryGroup = SharpDX.Direct2D1.GeometryGroup;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Core.Rendering.Builders {
	public static class BarcodeBuilder {
		/// <summary>
		/// Level 0 is a bypass whose threshold is TextBuilder's level-0 constant divided by the
		/// barcode height, so doubling the height halves the threshold.
		/// </summary>
		private static AlternateElement GetAlternateElementLevel0(float height) {
			var bypass = new BypassElement();
			var threshold = TextBuilder.AlternateElementLevel0 / height;
			return new AlternateElement(bypass, threshold);
		}

		// Override non-level 0 detail as described in the comments for AlternateElement specifically for unfilled geometry
		private static AlternateElement GetPrimitivesAlternateElementLevel1(RectangleF bounds, float height, Matrix3x2 transform) {
			var primitive = new RectangleElement(rectangle: bounds, transform: transform);
			// This uses the same inverse scaling with the level-1 constant, and the rectangle
			// takes the caller's transform so it lines up with the primitives it replaces.
			var threshold = TextBuilder.AlternateElementLevel1 / height;
			return new AlternateElement(primitive, threshold);
		}

		/// <summary>
		/// This is an iterator, so the bounds are computed only when enumeration starts; level 0 is
		/// yielded before level 1.
		/// </summary>
		private static IEnumerable<AlternateElement> BuildAlternateElementsForPrimitives(Quaneren.Core.Entities.BarcodeEntity entity, Matrix3x2 transform) {
			var bounds = new RectangularBounds(entity.AbsolutePrimitives).ToRectangleF();

			// Level 0: Render nothing at all
			yield return GetAlternateElementLevel0((float)entity.Height);

			// Level 1: Render the bounding box, unfilled
			yield return GetPrimitivesAlternateElementLevel1(bounds, (float)entity.Height, transform);
		}

		/// <summary>
		/// The builder supplies the geometry for each primitive, the transform applied once to the
		/// whole group, and the brush index for this entity.
		/// </summary>
		private static RenderDescription BuildPrimitives(Quaneren.Core.Entities.BarcodeEntity entity, IVisualBuilder builder, int zOrder) {
			var geometries = entity.AbsolutePrimitives.Select(builder.GetGeometry).ToArray();
			var geometryGroup = new D2DGeometryGroup(ResourceManager.Direct2DFactory, SharpDX.Direct2D1.FillMode.Winding, geometries);

			var renderElement = new GeometryElement(geometry: new SharpDX.Direct2D1.TransformedGeometry(ResourceManager.Direct2DFactory, geometryGroup, builder.Transform), brush: builder.GetBrushIndex(entity));
			var alternateRenderings = BuildAlternateElementsForPrimitives(entity, builder.Transform);

			return new RenderDescription(renderElement, alternateRenderings) { ZOrder = zOrder };
		}

		/// <summary>
		/// Primitives are built with the tool map at identity, so the single TransformedGeometry
		/// applies the caller's transform; if buildAlternateElements is false, the alternates are
		/// null.
		/// </summary>
		private static RenderDescription BuildPrimitives(
			Quaneren.Core.Entities.BarcodeEntity entity,
			ToolMap toolMap,
			Matrix3x2 transform,
			int brushIndex,
			int zOrder,
			bool isVisible = true,
			bool buildAlternateElements = true
		) {
			var geometries = entity.AbsolutePrimitives.Select(e => GeometryBuilders.Get(e, toolMap, Matrix3x2.Identity)).ToArray();
			var geometryGroup = new D2DGeometryGroup(ResourceManager.Direct2DFactory, SharpDX.Direct2D1.FillMode.Winding, geometries);

			var renderElement = new GeometryElement(geometry: new SharpDX.Direct2D1.TransformedGeometry(ResourceManager.Direct2DFactory, geometryGroup, transform), brush: brushIndex);
			var alternateRenderings = buildAlternateElements ? BuildAlternateElementsForPrimitives(entity, transform) : null;

			return new RenderDescription(renderElement, alternateRenderings) { IsVisible = isVisible, ZOrder = zOrder };
		}

		/// <summary>
		/// The bitmap's only alternate is a bypass at the level-1 constant, so over that whole
		/// range it draws nothing, where the primitives fall back to a bounding box.
		/// </summary>
		private static AlternateElement GetBitmapAlternateElementLevel1(float height) {
			var bypass = new BypassElement();
			var threshold = TextBuilder.AlternateElementLevel1 / height;
			return new AlternateElement(bypass, threshold);
		}

		static IEnumerable<AlternateElement> BuildAlternateElementsForBitmap(Quaneren.Core.Entities.BarcodeEntity entity) {

			// Before rendering an image, the barcode must be large enough on screen
			// Until that point, do not draw anything
			yield return GetBitmapAlternateElementLevel1((float)entity.Height);
		}

		/// <summary>
		/// Nothing here runs, including bitmap generation, until the result is enumerated, and each
		/// enumeration generates the bitmap again. The bitmap description comes first, and the
		/// primitives follow at the same zOrder.
		/// </summary>
		public static IEnumerable<RenderDescription> Make(IVisualBuilder builder, Quaneren.Core.Entities.BarcodeEntity entity, int zOrder, float opacity = 1.0f) {

			// Compute bitmap from qr code string data
			var qrBitmap = BarcodeImageUtility.GenerateQrCodeBitmap(entity.Text, false);
			// Rotate180FlipX has the same net effect as a vertical flip and changes qrBitmap in
			// place before the WIC conversion.
			qrBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

			var bitmap = qrBitmap.ToWicBitmap();

			var height = (float)entity.Height;
			var center = entity.Center.ToVector2();
			// With centre (10, 5) and height 4, this gives a 4 by 4 rectangle at (8, 3).
			var dest = new RectangleF(center.X - (height / 2.0f), center.Y - (height / 2.0f), height, height);

			// Rotate the barcode as requested by the user. Note that since the entity's center is not at (0,0), the rotation is achieved by translation
			var transform = Matrix3x2.Translation(-center) * Matrix3x2.Rotation((float)entity.Rotation) * Matrix3x2.Translation(center);

			// The object initializer runs after the constructor, so its Opacity replaces the
			// constructor's 1.0.
			var renderElement = new BitmapElement(
					wicBitmap: bitmap,
					opacity: 1.0f,
					transform: builder.Transform,
					displacementTransform: transform,
					destinationRectangle: dest
				) {
				Opacity = opacity
			};

			yield return new RenderDescription(renderElement, BuildAlternateElementsForBitmap(entity)) { ZOrder = zOrder };

			if (entity.PrintWithText) {

				// Render the text primitives only when they are to be printed
				yield return BuildPrimitives(entity, builder, zOrder);
			}
		}

		/// <summary>
		/// This follows the same steps as the builder overload, but the caller supplies transform,
		/// brush, visibility and the alternates switch, and both descriptions receive them.
		/// </summary>
		public static IEnumerable<RenderDescription> Make(
			Quaneren.Core.Entities.BarcodeEntity entity,
			ToolMap toolMap,
			Matrix3x2 transform,
			int brushIndex,
			int zOrder,
			float opacity = 1.0f,
			bool isVisible = true,
			bool buildAlternateElements = true
		) {
			var qrBitmap = BarcodeImageUtility.GenerateQrCodeBitmap(entity.Text, false);
			qrBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

			var bitmap = qrBitmap.ToWicBitmap();

			var height = (float)entity.Height;
			var center = entity.Center.ToVector2();
			var dest = new RectangleF(center.X - (height / 2.0f), center.Y - (height / 2.0f), height, height);

			var rotation = Matrix3x2.Translation(-center) * Matrix3x2.Rotation((float)entity.Rotation) * Matrix3x2.Translation(center);

			var renderElement = new BitmapElement(
					wicBitmap: bitmap,
					opacity: 1.0f,
					transform: transform,
					displacementTransform: rotation,
					destinationRectangle: dest
				) {
				Opacity = opacity
			};

			yield return new RenderDescription(renderElement, buildAlternateElements ? BuildAlternateElementsForBitmap(entity) : null) { IsVisible = isVisible, ZOrder = zOrder };

			if (entity.PrintWithText) {

				// Render the text primitives only when they are to be printed
				yield return BuildPrimitives(entity, toolMap, transform, brushIndex, zOrder, isVisible, buildAlternateElements);
			}
		}
	}
}
