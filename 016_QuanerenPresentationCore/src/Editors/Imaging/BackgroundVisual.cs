/*
 * Wraps a GDI+ bitmap as a renderable visual resource. The main constructor copies its pixels into
 * a WIC bitmap and registers one BitmapElement render description with the given bounds, z-order
 * and rendering group. The other two constructors build on an existing VisualResource, one of them
 * with a transform, and only keep the bitmap reference.
 */
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;
using SharpDX.WIC;
using static SharpDX.Matrix3x2;

namespace Quaneren.Presentation.Core.Editors.Imaging
{
	public sealed class BackgroundVisual : VisualResource
	{
		private System.Drawing.Bitmap _bitmap;

		public BackgroundVisual(System.Drawing.Bitmap bitmap, RectangleF bounds, IResourceLifetimeManager lifetimeManager,
			int zOrder, object renderingGroup = null)
			: base(lifetimeManager)
		{
			if (bitmap == null)
			{
				// A null bitmap leaves the visual with no render descriptions.
				return;
			}

			_bitmap = bitmap;
			// WIC copies the premultiplied pixels of the locked GDI+ bitmap.
			var data = _bitmap.LockBits(new System.Drawing.Rectangle(0, 0, _bitmap.Width, _bitmap.Height),
				System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			Bitmap sharpDxBitmap;
			try
			{
				sharpDxBitmap = new Bitmap(ResourceManager.ImagingFactory, _bitmap.Width, _bitmap.Height,
					PixelFormat.Format32bppPBGRA, new DataRectangle(data.Scan0, data.Stride), data.Stride * _bitmap.Height);
			}
			finally
			{
				// Unlocking in finally leaves the GDI+ bitmap usable even when creating the WIC
				// bitmap throws.
				_bitmap.UnlockBits(data);
			}

			// Scales y by -1, which flips the image vertically.
			var transform = Scaling(1, -1);

			var element = new BitmapElement(sharpDxBitmap, 1, transform, null, null,
				bounds, SharpDX.Direct2D1.BitmapInterpolationMode.NearestNeighbor, BasicElementFlags.None);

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
			// Only the reference is dropped; the GDI+ bitmap is not disposed here, so whoever owns
			// it must dispose it.
			_bitmap = null;

			base.Dispose();
		}
	}
}
