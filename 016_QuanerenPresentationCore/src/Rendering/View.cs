/*
 * Describes how canvas coordinates map to device pixels through a transform, the DPI scale and a
 * base stroke width, plus a culling flag. Its methods convert screen points, vectors, sizes and
 * rectangles between the two spaces by undoing or applying the scale and translation. Other
 * methods build new views that frame given bounds and temporarily add a panning offset. Because
 * View is a struct, calls that change Transform affect only the copy they run on.
 */
using System;
using System.Windows;
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering
{
    public struct View
    {
        private Matrix3x2? _transformBackup;

        public View(
            Matrix3x2 transform,
            DpiScale dpiScale,
            float strokeWidth = 1.5f,
            bool isViewCulling = true)
        {
            Transform = transform;
            DpiScale = dpiScale;
            _strokeWidth = strokeWidth;
            IsViewCulling = isViewCulling;
            _transformBackup = null;
        }

        /// <summary>
        /// Unit transform with a DPI scale of 1 and the constructor's default stroke width and
        /// culling.
        /// </summary>
        public static View Identity => new View(Matrix3x2.Identity, new DpiScale(1.0, 1.0));

        public Matrix3x2 Transform { get; private set; }
        public DpiScale DpiScale { get; private set; }

        private readonly float _strokeWidth;
        /// <summary>
        /// Divided by the horizontal scale so strokes keep their screen width; 1.5 at scale 3 gives
        /// 0.5 canvas units.
        /// </summary>
        public float StrokeWidth => _strokeWidth / Transform.ScaleVector.X;
        /// <summary>
        /// Four units per DIP expressed in canvas units; for example, 1.5 pixels per DIP at scale 2
        /// gives 4 × 1.5 / 2 = 3.
        /// </summary>
        public float MaskingStrokeWidth => 4f * (float)DpiScale.PixelsPerDip / Transform.ScaleVector.X;
        public bool IsViewCulling { get; }

        public float GetScaledStrokeWidth(float width)
        {
            return width / Transform.ScaleVector.X;
        }

        public float ScaleFactor => Transform.ScaleVector.X;

        /// <summary>
        /// Converts a device-independent point to canvas units: multiply by the DPI scale to get
        /// pixels, remove the translation, then divide by the scale. For example, x 10 with DPI
        /// scale 1.5, translation 5 and scale 2 gives (15 − 5) / 2 = 5.
        /// </summary>
        public Vector2 GetCanvasPoint(Vector2 point)
        {
            return new Vector2(
                (point.X * (float)DpiScale.DpiScaleX - Transform.TranslationVector.X) / Transform.ScaleVector.X,
                (point.Y * (float)DpiScale.DpiScaleY - Transform.TranslationVector.Y) / Transform.ScaleVector.Y);
        }

        /// <summary>
        /// Same as GetCanvasPoint without the translation, since a displacement does not depend on
        /// offset.
        /// </summary>
        public Vector2 GetCanvasVector(Vector2 displacement)
        {
            return new Vector2(
                displacement.X * (float)DpiScale.DpiScaleX / Transform.ScaleVector.X,
                displacement.Y * (float)DpiScale.DpiScaleY / Transform.ScaleVector.Y);
        }

        /// <summary>
        /// The height is negated, which makes it positive when the Y scale is negative, as in
        /// flipped views.
        /// </summary>
        public Size2F GetCanvasSize(Size2F size)
        {
            return new Size2F(
                (size.Width * (float)DpiScale.DpiScaleX / Transform.ScaleVector.X),
                (-size.Height * (float)DpiScale.DpiScaleX / Transform.ScaleVector.Y));
        }

        public (Vector2 topLeft, Vector2 bottomRight) GetCanvasBounds(RectangleF rectangle)
        {
            return (GetCanvasPoint(rectangle.TopLeft), GetCanvasPoint(rectangle.BottomRight));
        }

        /// <summary>
        /// Inverse of GetCanvasPoint. The top edge uses Y plus Height because a negative Y scale
        /// puts the rectangle's far edge at the top, and the height is multiplied by minus the Y
        /// scale so it stays positive.
        /// </summary>
        public RectangleF GetViewRectangle(RectangleF rectangle)
        {
            return new RectangleF(
                (Transform.TranslationVector.X + rectangle.X * Transform.ScaleVector.X) / (float)DpiScale.DpiScaleX,
                (Transform.TranslationVector.Y + (rectangle.Y + rectangle.Height) * Transform.ScaleVector.Y) / (float)DpiScale.DpiScaleY,
                rectangle.Width * Transform.ScaleVector.X / (float)DpiScale.DpiScaleX,
                rectangle.Height * -Transform.ScaleVector.Y / (float)DpiScale.DpiScaleY);
        }

        public View GetZoomToView(Size2 viewSize, RectangleF bounds)
        {
            // A view smaller than 50 pixels in either dimension gets a default View, whose
            // transform is all zeros.
            if (viewSize.Width < 50 || viewSize.Height < 50)
            {
                return new View();
            }

            return new View(
                Viewer.LookAt(Viewer.GetViewRectangle(viewSize, 0, 0, 0, 0), bounds), DpiScale, _strokeWidth);
        }

        public View GetZoomToView(Size2F viewSize, RectangleF bounds)
        {
            var size = new Size2((int)viewSize.Width, (int)viewSize.Height);
            return GetZoomToView(size, bounds);
        }

        public View GetFitToHeightView(Size2 viewSize, RectangleF bounds)
        {
            var boundZone = bounds.BottomRight - bounds.TopLeft;
            // Zero-width or zero-height bounds would cause a division by zero below, so they also
            // give a default View.
            if (Math.Abs(boundZone.X) < double.Epsilon || Math.Abs(boundZone.Y) < double.Epsilon  || viewSize.Width < 50 || viewSize.Height < 50)
            {
                return new View();
            }
            // For example, a 400 pixel high view and bounds 100 high give a scale of 4. The
            // top-left of bounds goes to the origin, then Y is flipped and shifted down by the
            // view height.
            var scale = viewSize.Height / (boundZone.Y);


            return new View(
                Matrix3x2.Translation(-bounds.Left, -bounds.Top) *
                Matrix3x2.Scaling(scale, -scale) *
                Matrix3x2.Translation(0f, viewSize.Height), DpiScale, _strokeWidth);
        }
        public View GetFitToHeightView(Size2F viewSize, RectangleF bounds)
        {
            var size = new Size2((int)viewSize.Width, (int)viewSize.Height);
            return GetFitToHeightView(size, bounds);
        }

        public bool IsInView(RectangleF viewBounds, RectangleF elementBounds)
        {
            // With culling off, every element counts as visible.
            if (!IsViewCulling) return true;
            var region = GetViewRectangle(elementBounds);
            return viewBounds.Intersects(region);
        }

        /// <summary>
        /// The pan is converted from pixels to canvas units and applied before the stored
        /// transform; 20 pixels at scale 4 moves 5 units, with Y negated for the flipped axis.
        /// Restoring the backup first keeps repeated pushes from stacking.
        /// </summary>
        public void PushPanningTranslation(Matrix3x2 panningTransform, bool vX = true, bool vY = true)
        {
            if (_transformBackup != null)
            {
                Transform = _transformBackup.Value;
            }

            _transformBackup = Transform;

            var tX = vX ? panningTransform.TranslationVector.X / ScaleFactor : 0f;
            var tY = vY ? -panningTransform.TranslationVector.Y / ScaleFactor : 0f;

            var translation = new Vector2(tX, tY);
            Transform = Matrix3x2.Translation(translation) * Transform;
        }

        /// <summary>
        /// Restores the transform saved by the last push. The backup is kept, so a later push
        /// starts from it.
        /// </summary>
        public void PopPanningTranslation()
        {
            if (_transformBackup != null)
            {
                Transform = _transformBackup.Value;
            }
        }
    }
}
