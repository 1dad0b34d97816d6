/*
 * Holds the view transform that maps canvas coordinates onto a padded, DPI-scaled viewport, along
 * with a separate panning transform that is used while a drag is in progress. Zoom, pan and fit
 * operations build scale-and-translate matrices in which the Y axis is flipped. Setting Transform
 * raises ViewChanged and setting PanningTransform raises PanningViewChanged. The conversion
 * methods read only the scale and translation parts of Transform, so they hold only while it has
 * no rotation or shear.
 */
using System;
using System.Collections.Generic;
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering
{
    public class Viewer
    {
        private readonly IDpiScaleProvider _dpiScaleProvider;

        public Viewer(IDpiScaleProvider dpiScaleProvider, float strokeWidth = 1.5f)
        {
            _dpiScaleProvider = dpiScaleProvider;
            _strokeWidth = strokeWidth;
        }

        /// <summary>
        /// With no provider, or one that yields no value, the shared current window DPI scale is
        /// used instead.
        /// </summary>
        public System.Windows.DpiScale DpiScale => _dpiScaleProvider?.DpiScale ?? WindowScaleManager.CurrentDpiScale;

        public const int MinimumViewWidth = 50;
        public const int MinimumViewHeight = 50;

        /// <summary>
        /// Ten device-independent units turned into pixels: at 150% scaling this is 15.
        /// </summary>
        public float DefaultPadding => 10 * (float) DpiScale.PixelsPerDip;
        public float LeftPadding { get; set; } = 0;
        public float RightPadding { get; set; } = 0;
        public float TopPadding { get; set; } = 0;
        public float BottomPadding { get; set; } = 0;

        private readonly Queue<Matrix3x2> _transforms = new Queue<Matrix3x2>();

        private Matrix3x2 _transform = Matrix3x2.Identity;

        public Matrix3x2 Transform
        {
            get => _transform;
            set
            {
                _transform = value;
                ViewChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Saved transforms are held in a queue, but Pop returns the latest pushed transform.
        /// Pop on an empty queue throws.
        /// </summary>
        public void Push()
        {
            _transforms.Enqueue(Transform);
        }

        /// <summary>
        /// The loop moves each entry in front of the newest one to the back of the queue; Count
        /// does not change while it runs. With A, B and C queued it runs twice, giving C, A, B, so
        /// C is dequeued and A, B stay in the queue.
        /// </summary>
        public void Pop()
        {
            for (var i = 0; i < _transforms.Count - 1; i++)
            {
                _transforms.Enqueue(_transforms.Dequeue());
            }

            Transform = _transforms.Dequeue();
        }

        private float _strokeWidth;

        public float StrokeWidth
        {
            // The stored width is divided by the X scale so a stroke keeps the same on-screen
            // width at any zoom: 1.5 at scale 3 gives 0.5 canvas units.
            get => _strokeWidth / Transform.ScaleVector.X;
            // The constructor writes the field directly, so the 0.1 minimum applies only to this
            // setter.
            set => _strokeWidth = Math.Max(value, 0.1f);
        }

        public float ScaleFactor => Transform.ScaleVector.X;

        private Matrix3x2 _panningTransform = Matrix3x2.Identity;

        public Matrix3x2 PanningTransform
        {
            get => _panningTransform;
            set
            {
                _panningTransform = value;
                PanningViewChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the transform that centres bounds in viewRect at the largest scale that fits both
        /// directions, with Y flipped. Infinite, empty or zero-size bounds and a zero-size view
        /// give the identity matrix.
        /// </summary>
        public static Matrix3x2 LookAt(RectangleF viewRect, RectangleF bounds)
        {
            if (bounds == RectangleF.Infinite || bounds == RectangleF.Empty)
            {
                return Matrix3x2.Identity;
            }

            var tl = new Vector2(bounds.TopLeft.X, bounds.TopLeft.Y);
            var br = new Vector2(bounds.BottomRight.X, bounds.BottomRight.Y);
            var v = br - tl;

            if ((v.X == 0 && v.Y == 0) ||
                (viewRect.Width == 0 || viewRect.Height == 0))
            {
                return Matrix3x2.Identity;
            }

            // A line with no width or no height gets a tenth of its other extent for that side, so
            // the aspect ratio stays finite.
            if (v.X == 0)
            {
                v.X = v.Y / 10;
            }
            else if (v.Y == 0)
            {
                v.Y = v.X / 10;
            }

            var vDiv = viewRect.Width / viewRect.Height;
            float f;
            var bDiv = v.X / v.Y;

            // The smaller of the two scales wins, and the other axis is widened equally on both
            // sides. For a 200×100 view and 10×10 bounds, the else branch gives f = 10 and wFix =
            // (20 − 10) / 2 = 5, so the bounds become 20 wide.
            if (vDiv < bDiv)
            {
                f = viewRect.Width / v.X;
                var hFix = (viewRect.Height / f - v.Y) / 2;
                tl -= new Vector2(0, hFix);
                br += new Vector2(0, hFix);
            }
            else
            {
                f = viewRect.Height / v.Y;
                var wFix = (viewRect.Width / f - v.X) / 2;
                tl -= new Vector2(wFix, 0);
                br += new Vector2(wFix, 0);
            }

            // Row-vector matrices apply from left to right: first the bounds' centre moves to the
            // origin, then it is scaled with Y negated, then moved to the middle of the view
            // rectangle, then shifted by its padded origin.
            return Matrix3x2.Translation(-(br + tl) / 2) *
                Matrix3x2.Scaling(f, -f) *
                Matrix3x2.Translation(viewRect.Width / 2, viewRect.Height / 2) *
                Matrix3x2.Translation(viewRect.X, viewRect.Y);
        }

        public void ZoomTo(Size2 viewSize, RectangleF bounds)
        {
            // A view with no area leaves Transform unchanged, and the padding is taken into
            // account.
            if (viewSize.Width <= 0 || viewSize.Height <= 0)
            {
                return;
            }

            var viewRect = GetViewRectangle(
                viewSize,
                LeftPadding,
                RightPadding,
                TopPadding,
                BottomPadding);

            Transform = LookAt(viewRect, bounds);
        }

        public View GetZoomToView(Size2 viewSize, RectangleF bounds)
        {
            if (viewSize.Width <= 0 || viewSize.Height <= 0)
            {
                // A non-positive size gives a default View rather than throwing.
                return new View();
            }

            var viewRect = GetViewRectangle(
                viewSize,
                LeftPadding,
                RightPadding,
                TopPadding,
                BottomPadding);

            return new View(LookAt(viewRect, bounds), DpiScale, _strokeWidth, true);
        }

        public View GetZoomToView(Size2F viewSize, RectangleF bounds)
        {
            // The float sizes are truncated to whole pixels.
            return GetZoomToView(new Size2((int) viewSize.Width, (int) viewSize.Height), bounds);
        }

        public void FitToHeight(Size2 viewSize, RectangleF bounds)
        {
            var v = bounds.BottomRight - bounds.TopLeft;

            // Epsilon here means the same as testing for an exact zero. Views narrower or shorter
            // than 50 are ignored, and padding is not applied here.
            if (Math.Abs(v.X) < double.Epsilon || Math.Abs(v.Y) < double.Epsilon || viewSize.Width < MinimumViewWidth || viewSize.Height < MinimumViewHeight)
            {
                return;
            }

            // Only the height is fitted, so wide bounds can run past the right edge. bounds.Top
            // goes to the bottom of the view and bounds.Bottom to its top.
            var fY = viewSize.Height / v.Y;

            Transform =
                Matrix3x2.Translation(-bounds.Left, -bounds.Top) *
                Matrix3x2.Scaling(fY, -fY) *
                Matrix3x2.Translation(0, viewSize.Height);
        }

        public View GetFitToHeightView(Size2 viewSize, RectangleF bounds)
        {
            var v = bounds.BottomRight - bounds.TopLeft;

            if (Math.Abs(v.X) < double.Epsilon || Math.Abs(v.Y) < double.Epsilon || viewSize.Width < MinimumViewWidth || viewSize.Height < MinimumViewHeight)
            {
                return new View();
            }

            // Unlike FitToHeight, the top and bottom padding are taken off the height before the
            // scale is worked out.
            var h = viewSize.Height - TopPadding - BottomPadding;
            var fY = h / v.Y;

            // The top-left of bounds goes to the origin, so bounds.Left lands at LeftPadding and
            // the bounds fill the height between the top and bottom padding.
            return new View(Matrix3x2.Translation(-bounds.Left, -bounds.Top) *
                Matrix3x2.Scaling(fY, -fY) *
                Matrix3x2.Translation(LeftPadding, h + TopPadding),
                DpiScale, _strokeWidth, true);
        }

        public View GetFitToHeightView(Size2F viewSize, RectangleF bounds)
        {
            return GetFitToHeightView(new Size2((int)viewSize.Width, (int)viewSize.Height), bounds);
        }

        public static RectangleF GetViewRectangle(Size2F viewSize, float leftPadding, float rightPadding, float topPadding, float bottomPadding)
        {
            // Padding larger than the size gives a negative width or height.
            return new RectangleF(
                leftPadding,
                topPadding,
                viewSize.Width - leftPadding - rightPadding,
                viewSize.Height - topPadding - bottomPadding);
        }

        public static RectangleF GetViewRectangle(Size2 viewSize, float leftPadding, float rightPadding, float topPadding, float bottomPadding)
        {
            return GetViewRectangle(new Size2F(viewSize.Width, viewSize.Height), leftPadding, rightPadding, topPadding, bottomPadding);
        }

        public static Matrix3x2 ScaleAtPoint(Matrix3x2 currentTransform, Vector2 point, float factor)
        {
            // The zoom is applied after the current transform, so point is in view pixels and
            // stays fixed: with factor 2 about (100, 100), a point at (110, 100) moves to (120,
            // 100).
            return currentTransform *
                   Matrix3x2.Translation(-point) *
                   Matrix3x2.Scaling(factor) *
                   Matrix3x2.Translation(point);
        }

        public void Zoom(Vector2 point, float factor)
        {
            // The input is in device-independent units and is converted to pixels before scaling.
            var dpi = new Vector2(point.X * (float)DpiScale.DpiScaleX, point.Y * (float)DpiScale.DpiScaleY);
            Transform = ScaleAtPoint(Transform, dpi, factor);
        }

        public void Pan(Vector2 displacement)
        {
            // The displacement replaces the panning transform rather than adding to it, so callers
            // pass the total drag so far.
            PanningTransform = Matrix3x2.Translation(new Vector2(displacement.X * (float)DpiScale.DpiScaleX, displacement.Y * (float)DpiScale.DpiScaleY));
        }

        public event EventHandler PanningEnded;

        public void EndPan()
        {
            // The pan is folded into Transform, which raises ViewChanged, before it is reset to
            // identity.
            Transform *= PanningTransform;
            PanningTransform = Matrix3x2.Identity;
            PanningEnded?.Invoke(this, EventArgs.Empty);
        }

        public void PanImmediate(Vector2 displacement)
        {
            // Unlike Pan, the displacement is used as given in pixels, with no DPI scaling.
            Transform *= Matrix3x2.Translation(displacement);
        }

        public Vector2 GetCanvasPoint(Vector2 point)
        {
            // This inverts GetViewPoint. Because the Y scale is negative after LookAt and the fit
            // methods, a larger screen Y gives a smaller canvas Y.
            return new Vector2(
                (point.X * (float)DpiScale.DpiScaleX - Transform.TranslationVector.X) / Transform.ScaleVector.X,
                (point.Y * (float)DpiScale.DpiScaleY - Transform.TranslationVector.Y) / Transform.ScaleVector.Y);
        }

        public Vector2 GetCanvasVector(Vector2 displacement)
        {
            return new Vector2(
                (displacement.X * (float)DpiScale.DpiScaleX) / Transform.ScaleVector.X,
                (displacement.Y * (float)DpiScale.DpiScaleY) / Transform.ScaleVector.Y);
        }

        public Vector2 GetCanvasPanningVector()
        {
            return GetCanvasVector(PanningTransform.TranslationVector);
        }

        public (Vector2 TopLeft, Vector2 BottomRight) GetCanvasBounds(RectangleF rectangle)
        {
            return (GetCanvasPoint(rectangle.TopLeft), GetCanvasPoint(rectangle.BottomRight));
        }

        public Vector2 GetViewPoint(float x, float y)
        {
            return new Vector2(
                (Transform.TranslationVector.X + x * Transform.ScaleVector.X) / (float)DpiScale.DpiScaleX,
                (Transform.TranslationVector.Y + y * Transform.ScaleVector.Y) / (float)DpiScale.DpiScaleY);
        }

        public Vector2 GetViewPoint(Vector2 position)
        {
            return new Vector2(
                (Transform.TranslationVector.X + position.X * Transform.ScaleVector.X) / (float)DpiScale.DpiScaleX,
                (Transform.TranslationVector.Y + position.Y * Transform.ScaleVector.Y) / (float)DpiScale.DpiScaleY);
        }

        public Vector2 GetViewVector(Vector2 displacement)
        {
            return new Vector2(
                (displacement.X * Transform.ScaleVector.X) / (float)DpiScale.DpiScaleX,
                (displacement.Y * Transform.ScaleVector.Y) / (float)DpiScale.DpiScaleY);
        }

        public Size2F GetViewSize(float width, float height)
        {
            return new Size2F(
                (width * Transform.ScaleVector.X) / (float)DpiScale.DpiScaleX,
                -height * Transform.ScaleVector.Y / (float)DpiScale.DpiScaleY);
        }

        public RectangleF GetViewRectangle(RectangleF rectangle)
        {
            return new RectangleF(
                (Transform.TranslationVector.X + rectangle.X * Transform.ScaleVector.X) / (float)DpiScale.DpiScaleX,
                (Transform.TranslationVector.Y + (rectangle.Y + rectangle.Height) * Transform.ScaleVector.Y) / (float)DpiScale.DpiScaleY,
                (rectangle.Width * Transform.ScaleVector.X) / (float)DpiScale.DpiScaleX,
                rectangle.Height * -Transform.ScaleVector.Y / (float)DpiScale.DpiScaleY);
        }

        /// <summary>
        /// Each read builds a new View from the current transform, so it does not follow later
        /// changes.
        /// </summary>
        public View View => new View(Transform, DpiScale, _strokeWidth, true);

        public event EventHandler ViewChanged;

        public View PanningView => new View(PanningTransform, DpiScale, _strokeWidth, true);

        public event EventHandler PanningViewChanged;
    }
}
