/*
 * A shape element that draws a Direct2D ellipse. It keeps both the original ellipse and a scaled
 * copy whose radii are divided by a scale factor. Brush, stroke and flag settings go to the
 * ShapeElement base, whose Lock guards the ellipse fields. Bounds uses the scaled copy when the
 * Scaled flag is set, and otherwise uses the original. TranslateScaled moves the element so the
 * scaled centre lands on a given point.
 */
using SharpDX;
using System;
using Ellipse = SharpDX.Direct2D1.Ellipse;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
	public class EllipseElement : ShapeElement
	{
		/// <summary>
		/// Starts at 0, and ScaleEllipse rejects a zero factor, so the first call with any nonzero
		/// factor always applies.
		/// </summary>
		private float _lastScaleFactor;

		private readonly Ellipse _ellipse;

		private Ellipse _scaledEllipse;

		/// <summary>
		/// Infinite marks the unscaled bounds as not yet computed.
		/// </summary>
		private RectangleF _bounds = RectangleF.Infinite;

		public EllipseElement(
			Ellipse ellipse,
			Matrix3x2 transform,
			int brush = -1,
			int backgroundBrush = -1,
			BasicElementFlags flags = BasicElementFlags.None,
			GeometryDrawMethod drawMethod = GeometryDrawMethod.Stroked,
			float strokeWidth = 1,
			bool useStrokeWidthOverride = false,
			Vector2? viewSpaceDisplacement = null)
			: base(transform, brush, backgroundBrush, flags, drawMethod, strokeWidth, useStrokeWidthOverride, viewSpaceDisplacement)
		{
			_ellipse = ellipse;
		}

		public EllipseElement(
			EllipseElement element,
			Matrix3x2 transform)
			: base(transform, element.Brush, element.BackgroundBrush, element.Flags, element.DrawMethod, element.StrokeWidth, element.UseStrokeWidthOverride, element.ViewSpaceDisplacement)
		{
			_ellipse = element.Ellipse;
			// The copy keeps the scaled ellipse but not the last scale factor, which stays 0, so
			// the next nonzero ScaleEllipse recomputes it.
			_scaledEllipse = element.ScaledEllipse;
		}

		public Ellipse Ellipse
		{
			get
			{
				lock (Lock)
				{
					return _ellipse;
				}
			}
		}

		public Ellipse ScaledEllipse
		{
			get
			{
				lock (Lock)
				{
					return _scaledEllipse;
				}
			}
			private set
			{
				lock (Lock)
				{
					_scaledEllipse = value;
				}
			}
		}

		public override RectangleF Bounds
		{
			get
			{
				if (Flags.HasFlag(BasicElementFlags.Scaled))
				{
					// For scaled ellipses the bounds are rebuilt on every call from the current
					// transform; only the centre is transformed, not the radii.
					Vector2 newPoint = Matrix3x2.TransformPoint(Transform, _scaledEllipse.Point);
					return new RectangleF(
						newPoint.X - _scaledEllipse.RadiusX,
						newPoint.Y - _scaledEllipse.RadiusY,
						_scaledEllipse.RadiusX*2,
						_scaledEllipse.RadiusY*2);
				}
				// Unscaled bounds are computed once and then reused, so later Transform changes do
				// not affect them. For example, centre (10,10), radii 4 and 2, and translation
				// (5,0) give (11,8,8,4).
				if (_bounds.IsEmpty || _bounds == RectangleF.Infinite)
				{
					Vector2 newPoint = Matrix3x2.TransformPoint(Transform, _ellipse.Point);
					_bounds = new RectangleF(
						newPoint.X - _ellipse.RadiusX,
						newPoint.Y - _ellipse.RadiusY,
						_ellipse.RadiusX*2,
						_ellipse.RadiusY*2);
				}
				return _bounds;
			}
		}

		public void ScaleEllipse(float scaleFactor)
		{
			// Skips repeats of the last factor and a zero factor, which would divide by zero.
			if (Math.Abs(scaleFactor - _lastScaleFactor) < float.Epsilon || Math.Abs(scaleFactor) <= float.Epsilon)
			{
				return;
			}
			_lastScaleFactor = scaleFactor;
			// The centre is kept and only the radii shrink, so radius 10 with factor 2 becomes 5.
			float scaledRadiusX = _ellipse.RadiusX/scaleFactor;
			float scaledRadiusY = _ellipse.RadiusY/scaleFactor;
			ScaledEllipse = new Ellipse(_ellipse.Point, scaledRadiusX, scaledRadiusY);
		}

		public override void TranslateScaled(Vector2 position)
		{
			// Replaces the whole transform with a pure translation, dropping any earlier rotation
			// or scale. For example, target (100,50) with scaled centre (20,10) gives translation
			// (80,40).
			Transform = Matrix3x2.Translation(position - ScaledEllipse.Point);
		}
	}
}
