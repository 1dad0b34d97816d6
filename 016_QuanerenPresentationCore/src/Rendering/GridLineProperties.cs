using System.Windows.Media;

namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// The style of one kind of grid line (the cell lines or the origin lines).
    /// </summary>
    public class GridLineProperties
    {
        /// <summary>
        /// A null or single-entry dash array gives a solid line.
        /// </summary>
        public GridLineProperties(GridLineOptions options, Color color, float strokeWidth, float[] dashes, int zOrder)
        {
            Options = options;
            Color = color;
            StrokeWidth = strokeWidth;
            Dashes = dashes;
            ZOrder = zOrder;
        }

        public GridLineOptions Options { get; }

        public Color Color { get; }

        public float StrokeWidth { get; }

        public float[] Dashes { get; }

        public int ZOrder { get; }
    }
}
