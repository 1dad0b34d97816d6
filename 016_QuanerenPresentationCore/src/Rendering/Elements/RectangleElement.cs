using System;
using SharpDX;
using JetBrains.Annotations;


namespace Quaneren.Presentation.Core.Rendering.Elements
{
    /// <summary>
    /// Rectangle element that shrinks its rectangle around its center instead of wrapping geometry
    /// in a transform.
    /// </summary>
    [PublicAPI]
    public class RectangleElement : ShapeElement
    {
        /// <summary>
        /// Starts at 0, so the first call to ScaleRectangle always computes a rectangle.
        /// </summary>
        private Single _lastScaleFactor;
        private readonly RectangleF _rectangle;
        /// <summary>
        /// Stays Infinite until ScaleRectangle is called, so Bounds for a scaled element stays
        /// unusable until then.
        /// </summary>
        private RectangleF _scaledRectangle = RectangleF.Infinite;
        /// <summary>
        /// Cached bounds for the unscaled case, filled the first time Bounds is read.
        /// </summary>
        private RectangleF _bounds = RectangleF.Infinite;

        /// <summary>
        /// Initialize a new instance of the <see cref="RectangleElement"/> where
        /// the actual rectangle is expected to be between between [0, 0] and [1, 1]
        /// using a transform to translate and scale the element to its
        /// intended location in the render window.
        /// </summary>
        /// <param name="rectangle">Rectangle to draw.</param>
        /// <param name="transform">Transform to map the rectangle to its actual intended location.</param>
        /// <param name="brush">Brush key to use.</param>
        /// <param name="backgroundBrush">Brush key for background if filling is used.</param>
        /// <param name="flags">Element flags to manage how it behaves with the canvas view.</param>
        /// <param name="drawMethod">How the element is to be drawn once.</param>
        /// <param name="strokeWidth">Width of stroke if stroking is used.</param>
        /// <param name="useStrokeWidthOverride">Whether or not globals options without the reference a stroke style key are to be used.
        /// It is recommended to always use explicit styles but there are a few cases where it is not helpful.</param>
        /// <param name="viewSpaceDisplacement">Used to connect two elements so they shrink together when scaling.</param>
        public RectangleElement(RectangleF rectangle, Matrix3x2 transform,
            int brush = -1,
            int backgroundBrush = -1,
            BasicElementFlags flags = BasicElementFlags.None,
            GeometryDrawMethod drawMethod = GeometryDrawMethod.Stroked,
            Single strokeWidth = 1.0f,
            Boolean useStrokeWidthOverride = false,
            Vector2? viewSpaceDisplacement = null) : base(transform,
            brush,
            backgroundBrush,
            flags,
            drawMethod,
            strokeWidth,
            useStrokeWidthOverride,
            viewSpaceDisplacement)
        {
            _rectangle = rectangle;
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="RectangleElement"/> where
        /// the actual rectangle is expected to be between between [0, 0] and [1, 1]
        /// using a transform to translate and scale the element to its
        /// intended location in the render window.
        /// </summary>
        /// <param name="element">Element to clone.</param>
        /// <param name="transform">Transform to map the geometry to its intended location on the view canvas.</param>
        public RectangleElement(RectangleElement element, Matrix3x2 transform) : base(transform,
            element.Brush,
            element.BackgroundBrush,
            element.Flags,
            element.DrawMethod,
            element.StrokeWidth,
            element.UseStrokeWidthOverride,
            element.ViewSpaceDisplacement)
        {
            _rectangle = element.Rectangle;
            // The clone copies the scaled rectangle but not the last scale factor, so the first
            // ScaleRectangle call on it always recomputes.
            _scaledRectangle = element.ScaledRectangle;
        }

        /// <summary>
        /// The source rectangle if not scaled.
        /// </summary>
        public RectangleF Rectangle
        {
            get
            {
                lock (Lock)
                    return _rectangle;
            }
        }

        /// <summary>
        /// The source rectangle scaled with a call to the
        /// <see cref="ScaleRectangle"/> method.
        /// </summary>
        public RectangleF ScaledRectangle
        {
            get
            {
                lock (Lock)
                    return _scaledRectangle;
            }
            private set
            {
                lock(Lock)
                    _scaledRectangle = value;
            }
        }
        
        public override RectangleF Bounds
        {
            get
            {
                if (Flags.HasFlag(BasicElementFlags.Scaled))
                {
                    // Only the location is transformed; the size stays that of the scaled
                    // rectangle.
                    var transformed = Matrix3x2.TransformPoint(Transform, _scaledRectangle.Location);
                    return new RectangleF(transformed.X, transformed.Y, _scaledRectangle.Width, _scaledRectangle.Height);
                }
                else
                {
                    // The cached value is computed once and never reset when Transform changes, so
                    // an unscaled element keeps the bounds from its first read.
                    if (_bounds.IsEmpty || _bounds == RectangleF.Infinite)
                    {
                        var transformed = Matrix3x2.TransformPoint(Transform, _rectangle.Location);
                        _bounds = new RectangleF(transformed.X, transformed.Y, _rectangle.Width, _rectangle.Height);
                    }

                    return _bounds;
                }
            }
        }

        #region Methods

        /// <summary>
        /// Rectangle element uses a scaled rectangle to cache the scaled values instead of
        /// using a separate transform. This simply creates a smaller rectangle when
        /// scaling.
        /// </summary>
        /// <param name="scaleFactor">Base scale factor on element creation.</param>
        public void ScaleRectangle(Single scaleFactor)
        {
            // A scale factor of zero is ignored to avoid dividing by zero.
            if (Math.Abs(scaleFactor - _lastScaleFactor) < Single.Epsilon || Math.Abs(scaleFactor) <= Single.Epsilon)
                return;

            _lastScaleFactor = scaleFactor;

            var width = _rectangle.Width / scaleFactor;
            var height = _rectangle.Height / scaleFactor;

            // Keeps the center fixed. Width 10 at factor 2 gives width 5, and x moves by (10 - 5)
            // * 0.5 = 2.5.
            var x = _rectangle.X + ((_rectangle.Width - width) * 0.5f);
            var y = _rectangle.Y + ((_rectangle.Height - height) * 0.5f);

            ScaledRectangle = new RectangleF(x, y, width, height);
        }

        public override void TranslateScaled(Vector2 position)
        {
            // We must adjust for the movement to the new origin center.
            var shift = new Vector2(ScaledRectangle.Width / 2.0f, ScaledRectangle.Height / 2.0f);
            // Puts the center of the scaled rectangle at the position. A rectangle at (2.5, 2.5)
            // with size 5 moved to (10, 10) gets a translation of (5, 5).
            Transform = Matrix3x2.Translation(position - ScaledRectangle.Location - shift);
        }

        #endregion
    }
}
