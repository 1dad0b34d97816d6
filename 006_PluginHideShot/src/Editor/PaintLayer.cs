using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Presentation.Imaging;

namespace Plugin.HideShot.Editor
{
    /// <summary>
    /// A layer representing the user's paintbrush strokes.
    /// </summary>
    public sealed class PaintLayer : Element
    {
        /// <summary>
        /// Gets the tolerance used to test for color equality.
        /// </summary>
        public const uint ColorTolerance = 3;

        /// <summary>
        /// Kept private and exposed only through GetBounds; the bounds come from the stroke and are
        /// never recomputed from the points.
        /// </summary>
        private readonly RectangularBounds _bounds;

        /// <summary>
        /// Constructs a new <see cref="PaintLayer"/>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This constructor is a shortcut for the larger constructor that takes its values from the given
        /// <see cref="PaintStroke"/>.
        /// </para>
        /// </remarks>
        /// <param name="stroke">The user's paint stroke.</param>
        public PaintLayer(PaintStroke stroke)
            : this(
                origin: stroke.Origin,
                bounds: stroke.Bounds,
                color: stroke.Color,
                canvasPoints: stroke.Points,
                brushType: stroke.BrushType,
                strokeWidth: stroke.StrokeWidth)
        { }

        /// <summary>
        /// Constructs a new <see cref="PaintLayer"/>.
        /// </summary>
        /// <param name="origin"><inheritdoc cref="Element.Location" path="//summary"/></param>
        /// <param name="bounds">The bounds about the user's brush strokes on this paint layer.</param>
        /// <param name="color">The color of the user's brush.</param>
        /// <param name="canvasPoints">The points for this layer in the editor's canvas coordinate space.</param>
        /// <param name="brushType">The type of brush used to create this paint layer.</param>
        /// <param name="strokeWidth">The thickness of the user's brush strokes.</param>
        public PaintLayer(
            Point2d origin,
            RectangularBounds bounds,
            Color color,
            System.Collections.Generic.IEnumerable<Point2d> canvasPoints,
            BrushType brushType,
            double strokeWidth) : base(origin)
        {
            _bounds = bounds;

            Color = color;
            // Copies the points into a new list so later changes to the caller's sequence do not
            // alter this layer; the sequence is enumerated once here.
            CanvasPoints = canvasPoints.ToList();
            BrushType = brushType;
            StrokeWidth = strokeWidth;
            // A fresh GUID per layer gives a unique name ending in ".png", so two layers built
            // from the same stroke still get different names.
            Name = $"{System.Guid.NewGuid()}.png";
        }

        /// <summary>
        /// Gets the canvas points representing the user's paintbrush strokes.
        /// </summary>
        public System.Collections.Generic.IList<Point2d> CanvasPoints { get; }

        /// <summary>
        /// Gets the <see cref="BrushType"/> used during stroke creation.
        /// </summary>
        public BrushType BrushType { get; }

        /// <summary>
        /// Gets the thickness of the user's brush strokes.
        /// </summary>
        public double StrokeWidth { get; }

        /// <summary>
        /// Gets the <see cref="System.Windows.Media.Color"/> the user's paintbrush.
        /// </summary>
        public Color Color { get; }

        /// <summary>
        /// Gets the name of this particular layer.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The name returned is a randomly generated unique string that can be
        /// used for anything that's expected to have a unique name.  It's guaranteed
        /// to have an extension of ".png", which would allow for a save to disk
        /// without examining this instance separately.
        /// </para>
        /// </remarks>
        public string Name { get; }

        /// <summary>
        /// Gets the <see cref="RectangularBounds"/> of this instance.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The bounds returned by thsi method is defined by the user's <see cref="PaintStroke"/> used to
        /// create this layer.
        /// </para>
        /// </remarks>
        /// <returns>The <see cref="RectangularBounds"/> of this layer.</returns>
        public RectangularBounds GetBounds()
        {
            return _bounds;
        }

        /// <inheritdoc />
        /// <exception cref="System.NotSupportedException">Thrown if an attempt to move the layer is made.</exception>
        public override Element With(Point2d location)
        {
            // Paint layers stay at their origin; callers that move elements generically must not
            // pass a paint layer here, since this always throws.
            throw new System.NotSupportedException("Paint layers cannot be moved.");
        }

        /// <summary>
        /// Performs a shallow copy of this instance and converts it to a <see cref="PaintStroke"/>.
        /// </summary>
        /// <returns>The <see cref="PaintStroke"/>.</returns>
        public PaintStroke ToPaintStroke()
        {
            // The points are copied again and wrapped read-only, so the returned stroke cannot
            // alter this layer's point list.
            return new PaintStroke(
                Location,
                _bounds,
                CanvasPoints.ToList().AsReadOnly(),
                BrushType,
                StrokeWidth,
                Color);
        }
    }
}
