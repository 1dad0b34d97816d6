using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;
using SharpDX.WIC;
using static SharpDX.Matrix3x2;

namespace Quaneren.Presentation.Core.Editors.Imaging
{
	/// <summary>
	/// Renders a bitmap as a background element of the scene.
	/// </summary>
	public sealed class BackgroundVisual : VisualResource
	{
		private System.Drawing.Bitmap _bitmap;

		public BackgroundVisual(System.Drawing.Bitmap bitmap, RectangleF bounds, IResourceLifetimeManager lifetimeManager,
			int zOrder, object renderingGroup = null)
			: base(lifetimeManager)
		{
			// A null bitmap leaves a visual with no render descriptions, so nothing is drawn.
			if (bitmap == null)
			{
				return;
			}

			_bitmap = bitmap;
			// WIC copies the pixels of the GDI bitmap handle, which is freed straight after.
			var hBitmap = _bitmap.GetHbitmap();
			var sharpDxBitmap = new Bitmap(ResourceManager.ImagingFactory, hBitmap, System.IntPtr.Zero,
				BitmapAlphaChannelOption.UsePremultipliedAlpha);
			NativeMethods.DeleteObject(hBitmap);

			// The y axis is flipped so the bitmap rows run in the direction of the scene's y axis.
			var transform = Scaling(1, -1);

			var element = new BitmapElement(sharpDxBitmap, 1, transform, null, null,
				bounds, SharpDX.Direct2D1.BitmapInterpolationMode.NearestNeighbor, BasicElementFlags.None);

			// Culling is skipped so the background is drawn even when the check would reject its
			// bounds.
			RenderDescriptions.Add(new RenderDescription(element, null)
			{
				ZOrder = zOrder,
				Flags = RenderDescriptionFlags.DisableCullingCheck,
				RenderingGroup = renderingGroup
			});
		}

		public BackgroundVisual(System.Drawing.Bitmap bitmap, VisualResource resource)
			: base(resource)
		{
			_bitmap = bitmap;
		}

		public BackgroundVisual(System.Drawing.Bitmap bitmap, VisualResource resource, Matrix3x2 transform)
			: base(resource, transform)
		{
			_bitmap = bitmap;
		}

		public override void Dispose()
		{
			// Only the reference is dropped; the bitmap is not disposed here and remains the
			// caller's.
			_bitmap = null;

			base.Dispose();
		}
	}
}
