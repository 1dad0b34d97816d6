using Quaneren.Core.Geometry;
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Media;


namespace Quaneren.Core.Imaging
{
    /// <summary>
    /// Represents all of the information necessary to draw a stroke onscreen.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://quaneren.example/xml/")]
    public sealed class PaintStroke
    {
        /// <summary>
        /// The stroke's origin, should match the first point.
        /// </summary>
        [DataMember(Name = "Origin")]
        private Point2d _origin;

        /// <summary>
        /// The stroke bounds.
        /// </summary>
        [DataMember(Name = "Bounds")]
        private RectangularBounds _bounds;

        /// <summary>
        /// The points of the stroke.
        /// </summary>
        [DataMember(Name = "Points")]
        private ReadOnlyCollection<Point2d> _points;

        /// <summary>
        /// The brush type.
        /// </summary>
        [DataMember(Name = "BrushType")]
        private BrushType _brushType;

        /// <summary>
        /// The brush's width.
        /// </summary>
        [DataMember(Name = "StrokeWidth")]
        private double _strokeWidth;

        /// <summary>
        /// The brush's color.
        /// </summary>
        [DataMember(Name = "Color")]
        private Color _color;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaintStroke"/> class.
        /// </summary>
        /// <param name="origin">The stroke's origin, should match the first point.</param>
        /// <param name="bounds">The stroke bounds.</param>
        /// <param name="points">The points of the stroke.</param>
        /// <param name="brushType">The brush type used.</param>
        /// <param name="strokeWidth">The width of the brush.</param>
        /// <param name="color">The color used.</param>
        public PaintStroke(Point2d origin, RectangularBounds bounds, ReadOnlyCollection<Point2d> points,
            BrushType brushType, double strokeWidth, Color color)
        {
            // Stores the values as given. Nothing checks that the origin equals the first point or
            // that the bounds enclose the points.
            _origin = origin;
            _bounds = bounds;
            // The collection is kept by reference, so a list wrapped by it can still change
            // underneath this stroke.
            _points = points;
            _brushType = brushType;
            _strokeWidth = strokeWidth;
            _color = color;
        }

        public Point2d Origin => _origin;

        public RectangularBounds Bounds => _bounds;

        public ReadOnlyCollection<Point2d> Points => _points;

        public BrushType BrushType => _brushType;

        public double StrokeWidth => _strokeWidth;

        public Color Color => _color;
    }
}
