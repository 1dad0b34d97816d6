/*
 * Keeps a drawing canvas's view mapping between model coordinates (Y up) and screen coordinates (Y
 * down) in step across zooming, fitting and panning. Every zoom, fit or pan updates the canvas
 * MatrixTransform and a Transform2d copy of it together. The scale is read back from the
 * Transform2d into ZoomFactor, which sets StrokeThickness to its reciprocal so that bound strokes,
 * handles and shapes keep a constant on-screen size. An optional origin transform follows the
 * canvas offset without taking its scale, and sticky elements are repositioned after
 * zoom-to-bounds, zoom and pan. Static helpers build and edit WPF matrices.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Geometry = System.Windows.Media.Geometry;
using System.Windows.Shapes;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Core.VisualModel
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public class CanvasManager : ObservableObject
	{
		/// <summary>
		/// Optional and may be null; every use is guarded, and it receives only the canvas
		/// translation, never its scale.
		/// </summary>
		private readonly MatrixTransform _originTransform;
		private readonly MatrixTransform _canvasTransform;
		private readonly StickyElementManager _stickyManager;
		public static readonly double ZoomFactorConstant = 1.5;
		public static readonly double ZoomInFactor = ZoomFactorConstant;
		public static readonly double ZoomOutFactor = 1 / ZoomFactorConstant;
		private double _zoomFactor = 1.0;
		private double _strokeThickness = 1.0;
		/// <summary>
		/// Kept equal to _canvasTransform so ZoomFactor can be measured from it; any method that
		/// changes one must change the other too.
		/// </summary>
		private readonly Transform2d _zoomTransform = new Transform2d();

		public CanvasManager(MatrixTransform originTm, MatrixTransform canvasTm)
		{
			_originTransform = originTm;
			_canvasTransform = canvasTm;
			// The sticky manager is given this instance, so it is created last, once both
			// transforms are assigned.
			_stickyManager = new StickyElementManager(this);
		}

		#region Private Helper Functions

		private static Point2d ToPoint(Point point)
		{
			return new Point2d(point.X, point.Y);
		}

		private static Point GetOffset(MatrixTransform transform)
		{
			return new Point(transform.Matrix.OffsetX, transform.Matrix.OffsetY);
		}

		/// <summary>
		/// Keeps the scale and rotation part of `to` and replaces only its translation with that of
		/// `from`.
		/// </summary>
		public static void CopyOffset(MatrixTransform from, MatrixTransform to)
		{
			var origin = GetOffset(from);
			var pos = to.Matrix;
			to.Matrix = new Matrix(pos.M11, pos.M12, pos.M21, pos.M22, origin.X, origin.Y);
		}

		/// <summary>
		/// Fits the model box ptMin..ptMax into rc at uniform scale. The short side is padded so
		/// both aspect ratios match. Example: rc 100x50 and box 10x10 give viewRatio 2 and
		/// entityRatio 1, so the else branch sets ratio 50/10 = 5 and pad (100/5 - 10)/2 = 5; X
		/// becomes -5..15. Returns the padded bounds. When either size is zero it returns the input
		/// bounds and leaves tm untouched.
		/// </summary>
		public static RectangularBounds BuildTransform(MatrixTransform tm, Rect rc, Point2d ptMin, Point2d ptMax)
		{
			var sz = ptMax - ptMin;
			if (sz.X.Equals(0) || sz.Y.Equals(0) || rc.Width.Equals(0) || rc.Height.Equals(0)) return new RectangularBounds(new[] { ptMin, ptMax });

			var viewRatio = rc.Width / rc.Height;
			var entityRatio = sz.X / sz.Y;

			double ratio;
			if (viewRatio < entityRatio)
			{
				ratio = rc.Width / sz.X;

				// Pad in Y to maintain aspect ratio
				var pad = (rc.Height / ratio - sz.Y) / 2;
				ptMin -= new Point2d(0, pad);
				ptMax += new Point2d(0, pad);
			}
			else
			{
				ratio = rc.Height / sz.Y;

				// Pad in X to maintain aspect ratio
				var pad = (rc.Width / ratio - sz.X) / 2;
				ptMin -= new Point2d(pad, 0);
				ptMax += new Point2d(pad, 0);
			}

			// WPF Matrix.Translate and Scale append, so the steps run in order: move the box
			// centre to the origin, scale with Y negated so model Y points up, then move to the
			// centre of rc.
			var center = -ptMax.Center(ptMin);
			var matrix = new Matrix();

			matrix.Translate(center.X, center.Y);
			matrix.Scale(ratio, -ratio);

			matrix.Translate(rc.Width / 2, rc.Height / 2);
			matrix.Translate(rc.X, rc.Y);
			tm.Matrix = matrix;

			return new RectangularBounds(new[] { ptMin, ptMax });
		}

		/// <summary>
		/// Pads and centres exactly as BuildTransform does, but only flips Y at unit scale. The
		/// returned bounds are still padded using the fitted ratio.
		/// </summary>
		public static RectangularBounds BuildTransformWithoutScale(MatrixTransform tm, Rect rc, Point2d ptMin, Point2d ptMax)
		{
			var sz = ptMax - ptMin;
			if (sz.X.Equals(0) || sz.Y.Equals(0) || rc.Width.Equals(0) || rc.Height.Equals(0)) return new RectangularBounds(new[] { ptMin, ptMax });

			var viewRatio = rc.Width / rc.Height;
			var entityRatio = sz.X / sz.Y;

			double ratio;
			if (viewRatio < entityRatio)
			{
				ratio = rc.Width / sz.X;

				// Pad in Y to maintain aspect ratio
				var pad = (rc.Height / ratio - sz.Y) / 2;
				ptMin -= new Point2d(0, pad);
				ptMax += new Point2d(0, pad);
			}
			else
			{
				ratio = rc.Height / sz.Y;

				// Pad in X to maintain aspect ratio
				var pad = (rc.Width / ratio - sz.X) / 2;
				ptMin -= new Point2d(pad, 0);
				ptMax += new Point2d(pad, 0);
			}

			var center = -ptMax.Center(ptMin);
			var matrix = new Matrix();

			matrix.Translate(center.X, center.Y);
			matrix.Scale(1, -1);

			matrix.Translate(rc.Width / 2, rc.Height / 2);
			matrix.Translate(rc.X, rc.Y);
			tm.Matrix = matrix;

			return new RectangularBounds(new[] { ptMin, ptMax });
		}


		public static RectangularBounds BuildTransform(Transform2d tm, Rect rc, Point2d ptMin, Point2d ptMax)
		{
			// LoadI runs before the size check. The MatrixTransform overloads, by contrast, leave
			// tm untouched on degenerate input.
			tm.LoadI();
			var sz = ptMax - ptMin;
			if (sz.X.Equals(0) || sz.Y.Equals(0) || rc.Width.Equals(0) || rc.Height.Equals(0)) return new RectangularBounds(new[] { ptMin, ptMax });

			var viewRatio = rc.Width / rc.Height;
			var entityRatio = sz.X / sz.Y;

			double ratio;
			if (viewRatio < entityRatio)
			{
				ratio = rc.Width / sz.X;

				// Pad in Y to maintain aspect ratio
				var pad = (rc.Height / ratio - sz.Y) / 2;
				ptMin -= new Point2d(0, pad);
				ptMax += new Point2d(0, pad);
			}
			else
			{
				ratio = rc.Height / sz.Y;

				// Pad in X to maintain aspect ratio
				var pad = (rc.Width / ratio - sz.X) / 2;
				ptMin -= new Point2d(pad, 0);
				ptMax += new Point2d(pad, 0);
			}

			tm.Translate(-ptMax.Center(ptMin));
			tm.Scale(ratio, -ratio);

			tm.Translate(rc.Width / 2, rc.Height / 2);
			tm.Translate(rc.X, rc.Y);

			return new RectangularBounds(new[] { ptMin, ptMax });
		}

		#endregion Private Helper Functions

		#region Public Conversion Functions

		public Binding MakeZoomThicknessBinding()
		{
			return new Binding("StrokeThickness") { Source = this };
		}

		public Binding MakeScaledZoomThicknessBinding(double relativeSize)
		{
			return new Binding("StrokeThickness") { Source = this, Converter = new ScaledThicknessConverter(relativeSize) };
		}

		public Binding MakeScaledZoomMarginBinding(Point relativePoint)
		{
			return new Binding("StrokeThickness") { Source = this, Converter = new ScaledMarginConverter(relativePoint) };
		}

		/// <summary>
		/// Wraps at most once: -1 becomes 2π - 1, but -7 stays negative. Exactly 2π is returned
		/// unchanged.
		/// </summary>
		public static double ConstrainAngle(double angle)
		{
			if (angle < 0.0)
			{
				angle = CallabexMath.TwoPi + angle;
			}
			else if (angle > CallabexMath.TwoPi) //account for rounding error
			{
				angle -= CallabexMath.TwoPi;
			}
			return angle;
		}

		public static MatrixTransform MakeMatrixTransform(Point2d point)
		{
			var tm = new MatrixTransform();
			var matrixTransform = tm.Matrix;
			matrixTransform.Translate(point.X, point.Y);
			tm.Matrix = matrixTransform;
			return tm;
		}

		/// <summary>
		/// Translates first, then rotates about center. Matrix.RotateAt takes degrees, so angle is
		/// passed through unchanged.
		/// </summary>
		public static MatrixTransform MakeMatrixTransform(Point2d point, double angle, Point2d center)
		{
			var tm = new MatrixTransform();
			var matrixTransform = tm.Matrix;
			matrixTransform.Translate(point.X, point.Y);
			matrixTransform.RotateAt(angle, center.X, center.Y);
			tm.Matrix = matrixTransform;
			return tm;
		}

		/// <summary>
		/// Rotation is in radians and converted to degrees. The flip is appended after the
		/// rotation, so it mirrors along the screen axes, and then the result is moved to location.
		/// </summary>
		public static MatrixTransform MakeMatrixTransform(Point2d location, double rotation, Axis flip)
		{
			var matrixTransform = new MatrixTransform();
			var matrug = matrixTransform.Matrix;
			var flipX = flip.HasFlag(Axis.X) ? -1 : 1;
			var flipY = flip.HasFlag(Axis.Y) ? -1 : 1;

			matrug.Rotate(CallabexMath.ToDegrees(rotation));
			matrug.Scale(flipX, flipY);
			matrug.Translate(location.X, location.Y);
			matrixTransform.Matrix = matrug;
			return matrixTransform;
		}

		public static MatrixTransform MakeMatrixTransformFlipped(Point2d position)
		{
			var tm = new MatrixTransform();
			var updatedTransform = tm.Matrix;
			updatedTransform.Scale(1, -1);
			updatedTransform.Translate(position.X, position.Y);
			tm.Matrix = updatedTransform;
			return tm;
		}

		public static void Translate(Entity entity, Vector vector)
		{
			var tm = new Transform2d();
			tm.Translate(new Point2d(vector.X, vector.Y));
			entity.Transform(tm);
		}

		public static void Translate(MatrixTransform transform, Vector vector)
		{
			var matrix = transform.Matrix;
			matrix.Translate(vector.X, vector.Y);
			transform.Matrix = matrix;
		}

		/// <summary>
		/// Throws InvalidCastException unless the shape's RenderTransform is a MatrixTransform.
		/// </summary>
		public static void Translate(Shape shape, Vector vector)
		{
			Translate((MatrixTransform)shape.RenderTransform, vector);
		}

		/// <summary>
		/// Moves the instance's own _transform, not the canvas transform.
		/// </summary>
		public void Translate(Vector delta)
		{
			Translate(_transform, delta);
		}

		public static void SetPosition(MatrixTransform transform, Point2d point)
		{
			var matrix = transform.Matrix;
			matrix.OffsetX = point.X;
			matrix.OffsetY = point.Y;
			transform.Matrix = matrix;
		}

		/// <summary>
		/// Matrix.RotateAt takes degrees, whereas the static MatrixTransform overload RotateAt
		/// converts its angle from radians.
		/// </summary>
		public void Rotate(double angle, Point2d center)
		{
			var matrix = Transform.Matrix;
			matrix.RotateAt(angle, center.X, center.Y);
			Transform.Matrix = matrix;
		}

		public static void RotateAt(Entity entity, double angle, Point2d center)
		{
			var tm = new Transform2d();
			tm.Translate(-center);
			tm.Rotate(angle);
			tm.Translate(center);
			entity.Transform(tm);
		}

		public static void RotateAt(MatrixTransform transform, double angle, Point2d center)
		{
			var matrix = transform.Matrix;
			matrix.RotateAt(CallabexMath.ToDegrees(angle), center.X, center.Y);
			transform.Matrix = matrix;
		}

		/// <summary>
		/// Moves point to the origin, scales, and moves it back, so point stays fixed, like
		/// Matrix.ScaleAt.
		/// </summary>
		public static void ScaleAtPoint(Transform2d transform, double factor, Point2d point)
		{
			transform.Translate(-point);
			transform.Scale(factor);
			transform.Translate(point);
		}

		public static void ScaleAtPoint(MatrixTransform transform, double xScale, double yScale, Point2d point)
		{
			var matrix = transform.Matrix;
			matrix.ScaleAt(xScale, yScale, point.X, point.Y);
			transform.Matrix = matrix;
		}

		public static void ScaleAtPoint(MatrixTransform transform, double factor, Point point)
		{
			var matrix = transform.Matrix;
			matrix.ScaleAt(factor, factor, point.X, point.Y);
			transform.Matrix = matrix;
		}

		public static void ScaleAtPoint(MatrixTransform transform, double xScale, double yScale, Point point)
		{
			var matrix = transform.Matrix;
			matrix.ScaleAt(xScale, yScale, point.X, point.Y);
			transform.Matrix = matrix;
		}

		/// <summary>
		/// Leaves an 8-pixel margin on every side, with size clamped at zero. It fits the canvas
		/// and zoom transforms the same way, so ZoomFactor stays consistent with what is drawn.
		/// </summary>
		public void ZoomTo(FrameworkElement view, RectangularBounds mm)
		{
			var actualWidth = view.ActualWidth - 16 >= 0 ? view.ActualWidth - 16 : 0;
			var actualHeight = view.ActualHeight - 16 >= 0 ? view.ActualHeight - 16 : 0;
			var rect = new Rect(8, 8, actualWidth, actualHeight);
			BuildTransform(_canvasTransform, rect, mm.Min, mm.Max);
			BuildTransform(_zoomTransform, rect, mm.Min, mm.Max);
			if (_originTransform != null)
			{
				BuildTransformWithoutScale(_originTransform, rect, mm.Min, mm.Max);
				// The unscaled origin transform takes the scaled canvas offset, so both share the
				// same screen origin.
				CopyOffset(_canvasTransform, _originTransform);
			}
			// Translation does not change length, so the transformed unit segment measures the
			// scale alone. A ratio of 5 gives ZoomFactor 5 and StrokeThickness 0.2.
			ZoomFactor = _zoomTransform.Transform(new Line2d(0, 0, 1, 0)).Length;
			_stickyManager.TranslateStickies();
		}

		/// <summary>
		/// Scales so the bounds' height fills the view, with Y negated and shifted down by the view
		/// height. Height 400 and size.Y 200 give ratio 2, mapping model y 0 to screen y 400 and y
		/// 200 to 0. Width takes part only in the zero-size check.
		/// </summary>
		private static void BuildFitTransform(Transform2d tm, Rect viewRect, RectangularBounds nestBounds)
		{
			tm.LoadI();
			var sz = nestBounds.Max - nestBounds.Min;
			if ((Math.Abs(sz.X) < double.Epsilon) || (Math.Abs(sz.Y) < double.Epsilon) ||
				(Math.Abs(viewRect.Width) < double.Epsilon) || (Math.Abs(viewRect.Height) < double.Epsilon))
			{
				return;
			}
			var ratio = viewRect.Height / sz.Y;
			tm.Scale(ratio, -ratio);
			tm.Translate(0, viewRect.Height);
		}

		private static void BuildFitTransform(MatrixTransform tm, Rect viewRect, RectangularBounds nestBounds)
		{
			var sz = nestBounds.Max - nestBounds.Min;
			if ((Math.Abs(sz.X) < double.Epsilon) || (Math.Abs(sz.Y) < double.Epsilon) ||
				(Math.Abs(viewRect.Width) < double.Epsilon) || (Math.Abs(viewRect.Height) < double.Epsilon))
			{
				return;
			}
			var ratio = viewRect.Height / sz.Y;
			var matrix = new Matrix();
			matrix.Scale(ratio, -ratio);
			matrix.Translate(0, viewRect.Height);
			tm.Matrix = matrix;
		}

		public void FitToHeight(FrameworkElement view, RectangularBounds nestBounds)
		{
			var rect = new Rect(0, 0, view.ActualWidth, view.ActualHeight);

			BuildFitTransform(_canvasTransform, rect, nestBounds);
			BuildFitTransform(_zoomTransform, rect, nestBounds);

			ZoomFactor = _zoomTransform.Transform(new Line2d(0, 0, 1, 0)).Length;
		}

		/// <summary>
		/// Scales about the screen point, which stays fixed. With offset (100, 50), factor 2 and
		/// point (200, 50), the new offset is 200 + (100 - 200) * 2 = 0, so the origin transform is
		/// shifted by (-100, 0).
		/// </summary>
		public void Zoom(Point point, double factor)
		{
			//get prev offset
			var prevOffset = GetOffset(_canvasTransform);
			//scale
			ScaleAtPoint(_zoomTransform, factor, ToPoint(point));
			ScaleAtPoint(_canvasTransform, factor, point);

			//correct offest if wafer zoom
			if (_originTransform != null)
			{
				var currentOffset = GetOffset(_canvasTransform);
				var delta = new Vector(currentOffset.X - prevOffset.X, currentOffset.Y - prevOffset.Y);
				Translate(_originTransform, delta);
			}

			ZoomFactor = _zoomTransform.Transform(new Line2d(0, 0, 1, 0)).Length;
			_stickyManager.TranslateStickies();
		}

		/// <summary>
		/// The factor is 1 + |delta.Y|, inverted when delta.Y is negative. -0.5 gives about 0.667,
		/// 0.5 gives 1.5, and 0 leaves the view unchanged.
		/// </summary>
		public void Zoom(Point initPoint, Vector delta)
		{
			var zoomFactor = 1 + Math.Abs(delta.Y);
			var zoomIn = zoomFactor;
			var zoomOut = 1 / zoomFactor;
			Zoom(initPoint, (delta.Y < 0.0) ? zoomOut : zoomIn);
		}

		public void Pan(Vector vector)
		{
			_zoomTransform.Translate(vector.X, vector.Y);
			Translate(_canvasTransform, vector);
			if (_originTransform != null)
			{
				Translate(_originTransform, vector);
			}
			_stickyManager.TranslateStickies();
			// The transform objects are modified in place, so change notifications are raised
			// explicitly for bindings on these properties.
			RaisePropertyChanged(() => CanvasTransform);
			RaisePropertyChanged(() => OriginTransform);
		}

		/// <summary>
		/// Appends the canvas matrix to the geometry's own transform only while function runs, and
		/// the finally block restores the original matrix even if function throws. Throws
		/// InvalidCastException unless geometry.Transform is a MatrixTransform.
		/// </summary>
		public T PushToViewSpace<T>(Geometry geometry, Func<Geometry, T> function)
		{
			var transform = (MatrixTransform)geometry.Transform;
			var matrix = transform.Matrix;
			transform.Matrix = matrix.CloneAndAppend(_canvasTransform.Matrix);
			try
			{
				return function.Invoke(geometry);
			}
			finally
			{
				transform.Matrix = matrix;
			}
		}

		public T PushToViewSpace<T>(Shape shape, Func<Shape, T> function)
		{
			var transform = (MatrixTransform)shape.RenderTransform;
			var matrix = transform.Matrix;
			transform.Matrix = matrix.CloneAndAppend(_canvasTransform.Matrix);
			try
			{
				return function.Invoke(shape);
			}
			finally
			{
				transform.Matrix = matrix;
			}
		}

		/// <summary>
		/// Inverse of GetViewPosition, using only the canvas offset and ZoomFactor, so any rotation
		/// is ignored. With offset (100, 200) and zoom 2, screen (140, 180) gives model ((140 -
		/// 100) / 2, -(180 - 200) / 2) = (20, 10).
		/// </summary>
		public Point2d GetPosition(Point position)
		{
			// mouse X and Y points are relative to the long-ass canvas.
			var offset = GetOffset(_canvasTransform);
			return new Point2d(
				(position.X - offset.X) / ZoomFactor,
				-(position.Y - offset.Y) / ZoomFactor);
		}

		public Point2d GetPosition(Vector vector)
		{
			return GetPosition(new Point(vector.X, vector.Y));
		}

		/// <summary>
		/// Rounded to 4 decimals. Model (20, 10) with offset (100, 200) and zoom 2 gives (140,
		/// 180).
		/// </summary>
		public Point GetViewPosition(Point2d point)
		{
			var offset = GetOffset(_canvasTransform);
			return new Point(
				Math.Round(offset.X + (point.X * ZoomFactor), 4),
				Math.Round(offset.Y - (point.Y * ZoomFactor), 4));
		}

		public Size GetViewSize(double width, double height)
		{
			return new Size(width * ZoomFactor, height * ZoomFactor);
		}

		public Size GetViewSize(RectangularBounds bounds)
		{
			return GetViewSize(bounds.Width, bounds.Height);
		}

		/// <summary>
		/// Screen difference point1 - point2 converted to model units, with Y negated.
		/// </summary>
		public Vector GetVector(Point point1, Point point2)
		{
			return new Vector((point1.X - point2.X) / ZoomFactor, -(point1.Y - point2.Y) / ZoomFactor);
		}

		#endregion Public Conversion Functions

		/// <summary>
		/// Set raises PropertyChanged only when the value changes, but StrokeThickness is
		/// recomputed on every assignment. A value of 0 makes it positive infinity.
		/// </summary>
		public double ZoomFactor
		{
			get { return _zoomFactor; }
			set
			{
				Set(() => ZoomFactor, ref _zoomFactor, value);
				StrokeThickness = 1.0 / value;
			}
		}
		public MatrixTransform CanvasTransform { get { return _canvasTransform; } }
		public MatrixTransform OriginTransform { get { return _originTransform; } }

		public double StrokeThickness
		{
			get { return _strokeThickness; }
			// Raises StrokeThicknessChanged on every assignment, even when Set found no change,
			// because the result of Set is ignored.
			private set
			{
				Set(() => StrokeThickness, ref _strokeThickness, value);
				OnStrokeThicknessChanged();
			}
		}

		public event EventHandler StrokeThicknessChanged;

		private void OnStrokeThicknessChanged()
		{
			StrokeThicknessChanged?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// Separate from the canvas transform. It is moved by Translate(Vector) and Rotate, cleared
		/// by ResetTransform, and read by Displacement.
		/// </summary>
		private readonly MatrixTransform _transform = new MatrixTransform();
		public MatrixTransform Transform { get { return _transform; } }
		public Point2d Displacement
		{
			get { return new Point2d(_transform.Matrix.OffsetX, _transform.Matrix.OffsetY); }
		}

		public StickyElementManager StickyManager
		{
			get { return _stickyManager; }
		}

		public void ResetTransform()
		{
			_transform.Matrix = new Matrix();
		}

		/// <summary>
		/// Multiplying by StrokeThickness (1/zoom) keeps the shape's screen size fixed, and the
		/// negative half-size margins centre it on its position. At zoom 2, a width of 10 becomes 5
		/// model units, which is 10 pixels, with a margin of -2.5.
		/// </summary>
		public void UpdateShapeDisplay(Shape shape, double width, double height)
		{
			shape.StrokeThickness = StrokeThickness;
			shape.Width = StrokeThickness * width;
			shape.Height = StrokeThickness * height;
			shape.Margin = new Thickness(
				StrokeThickness * (-0.5 * width),
				StrokeThickness * (-0.5 * height),
				0, 0);
		}

		/// <summary>
		/// Handles of other types are ignored.
		/// </summary>
		public void UpdateHandleDisplay(IVisualHandle handle)
		{
			if (!(handle is GeometryHandle geometryHandle)) return;

			UpdateShapeDisplay(geometryHandle.Shape, handle.Size.Width, handle.Size.Height);

			if (geometryHandle.CursorShape != null)
			{
				// The cursor shape is sized from GeometryHandle.DefaultSize plus Tolerance on each
				// side, not from this handle's Size.
				var size = new Size(GeometryHandle.DefaultSize.Width + GeometryHandle.Tolerance * 2,
									GeometryHandle.DefaultSize.Height + GeometryHandle.Tolerance * 2);

				geometryHandle.CursorShape.StrokeThickness = StrokeThickness;
				geometryHandle.CursorShape.Width = StrokeThickness * size.Width;
				geometryHandle.CursorShape.Height = StrokeThickness * size.Height;
				geometryHandle.CursorShape.Margin = new Thickness(
					StrokeThickness * (-0.5 * size.Width),
					StrokeThickness * (-0.5 * size.Height),
					0, 0);
			}

			if (geometryHandle.DisplayLine != null)
			{
				geometryHandle.DisplayLine.StrokeThickness = StrokeThickness;
			}
		}
	}
}
