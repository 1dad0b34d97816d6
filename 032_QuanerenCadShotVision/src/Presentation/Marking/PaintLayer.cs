/*
 * A painted stroke stored as an element, holding its origin, precomputed bounds, color, brush
 * shape and covered canvas points. Each layer also gets a random GUID name, so layers with equal
 * data still differ. Layers can be neither removed nor moved.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Imaging;
using System;
using System.Windows.Media;
using Quaneren.CadShotVision.Tools.Painting;
using System.Collections.Generic;
using System.Linq;
using Quaneren.CadShotVision.Presentation.Visuals;

namespace Quaneren.CadShotVision.Presentation.Marking
{
    internal class PaintLayer : CadShotElement
    {
        /// <summary>
        ///     A bounds that encapsulates all paint on a layer
        /// </summary>
        private readonly RectangularBounds _bounds;

        public const uint ColorTolerance = 3;

        public PaintLayer( Point2d origin, RectangularBounds bounds, Color color, IEnumerable<Point2d> canvasPoints, BrushType brushType ) : base( origin )
        {
            // The bounds are stored as passed in and are not derived from the points.
            _bounds     = bounds;
            Color       = color;
            // ToList copies the points, so the caller's sequence is enumerated once and later
            // changes to it don't reach the layer.
            CanvasPoints = canvasPoints.ToList();
            BrushType    = brushType;
            Name         = Guid.NewGuid().ToString();
        }

        /// <summary>
        ///     A list of points that were covered on the canvas
        /// </summary>
        public IList<Point2d> CanvasPoints { get; }

        public BrushType BrushType { get; }

        public override ElementType ElementType => ElementType.Paint;

        public Color Color { get; }

        public String Name { get; }

        public override bool CanHaveMultipleInstances => true;

        public override bool CanBeRemoved => false;

        public RectangularBounds GetBounds() => _bounds;

        public override Element With( Point2d location )
        {
            // With always throws, so any code that relocates elements through With has to leave
            // paint layers alone.
            throw new NotSupportedException( "Paint layers cannot be moved." );
        }
    }
}
