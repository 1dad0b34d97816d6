/*
 * Editor state for rotating a bitmap about one center while the mouse is captured. Setting Angle
 * immediately rewrites the bitmap's transform about ViewCenter, and GetDisplacement measures the
 * mouse offset from StartPoint.
 */
using System;

using SharpDX;

using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Nesting.States
{
	public class RotateCopiesAboutCenter : CancelableState, IContinuousRenderState, IMouseCapturedState
	{
		private float _angle;

		/// <summary>
		/// The view's origin, which is the center we rotate about.
		/// </summary>
		public RotateCopiesAboutCenter(System.Windows.Point startPoint, BitmapDescription bitmapDescription, Point2d center, Vector2 viewCenter, System.Action cancelAction) : base(cancelAction)
		{
			StartPoint = startPoint;
			BitmapDescription = bitmapDescription ?? throw new ArgumentNullException(nameof(bitmapDescription));
			Center = center;
			ViewCenter = viewCenter;
		}

		public System.Windows.Point StartPoint { get; }

		public BitmapDescription BitmapDescription { get; }

		public float Angle {
			get => _angle;
			set {
				_angle = value;
				// The angle is negated before the rotation about ViewCenter is built. Each set
				// replaces the previous transform rather than adding to it, so only the latest
				// angle applies.
				BitmapDescription.Transform = Matrix3x2.Rotation(-value, ViewCenter);
			}
		}

		public Point2d Center { get; }

		/// <summary>
		/// This is the center of the view. This must receive the transform.
		/// </summary>
		public Vector2 ViewCenter { get; }

		public Vector2 GetDisplacement(System.Windows.Point point)
		{
			// For example, start (10,20) and point (15,12) give (5,-8).
			return (point - StartPoint).ToVector2();
		}

		public object RecaptureCursor => CursorsPlus.Rotate.Cursor;
	}
}
