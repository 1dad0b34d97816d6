/*
 * A render element for an image that is either held directly as a WIC bitmap or named by a
 * reference that a bitmap cache resolves later. It keeps the transforms, source and destination
 * rectangles, and interpolation mode. Bounds are cached from the scaled destination rectangle.
 * ScaleBitmap shrinks the destination rectangle around its centre by a scale factor and refreshes
 * those bounds. The transform, displacement transform and interpolation mode are read and written
 * under one lock.
 */
using SharpDX;
using SharpDX.WIC;
using System;
using Bitmap = SharpDX.WIC.Bitmap;
using BitmapInterpolationMode = SharpDX.Direct2D1.BitmapInterpolationMode;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
	public class BitmapElement : RenderElement
	{
		private Matrix3x2 _transform;

		private BitmapInterpolationMode _interpolationMode;

		private RectangleF _bounds;

		/// <summary>
		/// Starts at 1 to match ScaledDestinationRectangle being equal to DestinationRectangle, so
		/// ScaleBitmap(1) on a new element does nothing.
		/// </summary>
		private float _lastScaleFactor = 1;

		private readonly object _lock = new object();

		private Matrix3x2 _displacementTransform = Matrix3x2.Identity;

		public BitmapElement(
			Bitmap wicBitmap,
			float opacity = 1f,
			Matrix3x2? transform = null,
			Matrix3x2? displacementTransform = null,
			RectangleF? sourceRectangle = null,
			RectangleF? destinationRectangle = null,
			BitmapInterpolationMode interpolationMode = BitmapInterpolationMode.Linear,
			BasicElementFlags flags = BasicElementFlags.None)
		{
			// A null bitmap throws, so this constructor never produces a reference element.
			WicBitmap = wicBitmap ?? throw new ArgumentNullException(nameof(wicBitmap));
			Opacity = opacity;
			_transform = transform ?? Matrix3x2.Identity;
			_displacementTransform = displacementTransform ?? Matrix3x2.Identity;
			SourceRectangle = sourceRectangle;
			DestinationRectangle = destinationRectangle;
			ScaledDestinationRectangle = destinationRectangle;
			_interpolationMode = interpolationMode;
			Flags = flags;
			_bounds = GetBounds();
		}

		public BitmapElement(
			string referenceName,
			float opacity = 1f,
			Matrix3x2? transform = null,
			RectangleF? sourceRectangle = null,
			RectangleF? destinationRectangle = null,
			BitmapInterpolationMode interpolationMode = BitmapInterpolationMode.Linear,
			BasicElementFlags flags = BasicElementFlags.None)
		{
			// A blank name is rejected because IsReference needs a non-blank name.
			if (string.IsNullOrWhiteSpace(referenceName))
			{
				throw new ArgumentNullException(nameof(referenceName));
			}

			ReferenceName = referenceName;
			Opacity = opacity;
			// This constructor takes no displacement transform, so it stays at identity.
			_transform = transform ?? Matrix3x2.Identity;
			SourceRectangle = sourceRectangle;
			DestinationRectangle = destinationRectangle;
			ScaledDestinationRectangle = destinationRectangle;
			_interpolationMode = interpolationMode;
			Flags = flags;
			_bounds = GetBounds();
		}

		public BitmapElement(
			BitmapElement element,
			Matrix3x2? transform = null)
		{
			if (element.IsReference)
			{
				ReferenceName = element.ReferenceName;
			}
			else
			{
				if (element.WicBitmap == null || element.WicBitmap.IsDisposed)
				{
					throw new InvalidOperationException("WIC Bitmap was null or disposed so it can't be cloned.");
				}
				// A non-reference clone gets a new WIC bitmap built from the source with
				// CacheOnLoad, so disposing either element does not dispose the other's bitmap.
				ImagingFactory factory = new ImagingFactory();
				WicBitmap = new Bitmap(factory, element.WicBitmap, BitmapCreateCacheOption.CacheOnLoad);
			}
			Opacity = element.Opacity;
			// A null transform keeps the source element's transform.
			_transform = transform ?? element.Transform;
			_displacementTransform = element.DisplacementTransform;
			SourceRectangle = element.SourceRectangle;
			DestinationRectangle = element.DestinationRectangle;
			ScaledDestinationRectangle = element.ScaledDestinationRectangle;
			// Copying the last scale factor with the scaled rectangle means ScaleBitmap with the
			// same factor is a no-op on the clone.
			_lastScaleFactor = element._lastScaleFactor;
			_interpolationMode = element.InterpolationMode;
			Flags = element.Flags;
			_bounds = GetBounds();
		}

		/// <summary>
		/// Only the top-left corner goes through the transform, and width and height are kept. For
		/// example, rectangle (10,20,100,50) under translation (5,5) gives (15,25,100,50). With no
		/// destination rectangle the result is Empty.
		/// </summary>
		private RectangleF GetBounds()
		{
			if (!ScaledDestinationRectangle.HasValue)
			{
				return RectangleF.Empty;
			}
			Matrix3x2 transform = Transform;
			Vector2 topLeft = new Vector2(ScaledDestinationRectangle.Value.X, ScaledDestinationRectangle.Value.Y);
			Vector2 newTopLeft;
			Matrix3x2.TransformPoint(ref transform, ref topLeft, out newTopLeft);
			return new RectangleF(
				newTopLeft.X,
				newTopLeft.Y,
				ScaledDestinationRectangle.Value.Width,
				ScaledDestinationRectangle.Value.Height);
		}

		public Bitmap WicBitmap { get; }

		public string ReferenceName { get; }

		public bool IsReference
		{
			// A reference element has no WIC bitmap and has a non-blank name.
			get { return WicBitmap == null && !string.IsNullOrWhiteSpace(ReferenceName); }
		}

		public BasicElementFlags Flags { get; }

		public Matrix3x2 Transform
		{
			get
			{
				lock (_lock)
				{
					return _transform;
				}
			}
			set
			{
				lock (_lock)
				{
					_transform = value;
				}
			}
		}

		public Matrix3x2 DisplacementTransform
		{
			get
			{
				lock (_lock)
				{
					return _displacementTransform;
				}
			}
			set
			{
				lock (_lock)
				{
					_displacementTransform = value;
				}
			}
		}

		public RectangleF? SourceRectangle { get; }

		public RectangleF? DestinationRectangle { get; }

		public RectangleF? ScaledDestinationRectangle { get; private set; }

		public BitmapInterpolationMode InterpolationMode
		{
			get
			{
				lock (_lock)
				{
					return _interpolationMode;
				}
			}
			set
			{
				lock (_lock)
				{
					_interpolationMode = value;
				}
			}
		}

		/// <summary>
		/// The cached value is recomputed only in the constructors and in ScaleBitmap, so setting
		/// Transform afterwards does not change it.
		/// </summary>
		public override RectangleF Bounds
		{
			get { return _bounds; }
		}

		public override void Dispose()
		{
			WicBitmap?.Dispose();
		}

		public override void DisposeAsReference()
		{
			// Reference elements own no WIC bitmap, so this does nothing for them.
			WicBitmap?.Dispose();
		}

		public void ScaleBitmap(float scaleFactor)
		{
			if (!DestinationRectangle.HasValue)
			{
				return;
			}
			// The epsilon test amounts to exact equality, so repeating the last factor skips the
			// work.
			if (Math.Abs(scaleFactor - _lastScaleFactor) < float.Epsilon)
			{
				return;
			}
			_lastScaleFactor = scaleFactor;
			// The rectangle shrinks about its centre. For example, destination (0,0,100,50) with
			// factor 2 gives width 50, height 25, x = 0 + (100-50)*0.5 = 25 and y = 12.5.
			float scaledWidth = DestinationRectangle.Value.Width/scaleFactor;
			float scaledHeight = DestinationRectangle.Value.Height/scaleFactor;
			float x = DestinationRectangle.Value.X + (DestinationRectangle.Value.Width - scaledWidth)*0.5f;
			float y = DestinationRectangle.Value.Y + (DestinationRectangle.Value.Height - scaledHeight)*0.5f;
			ScaledDestinationRectangle = new RectangleF(x, y, scaledWidth, scaledHeight);
			_bounds = GetBounds();
		}
	}
}
