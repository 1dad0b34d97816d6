using System;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// Everything the <see cref="GridBuilder"/> needs to draw the canvas grid. The builder writes
    /// back the cell size and first cell of the last build, which snapping to the grid reads.
    /// </summary>
    public class GridProperties
    {
        public const float MinimumBackdropOpacity = 0f;
        public const float MaximumBackdropOpacity = 1f;

        public GridProperties(GridCellScalingFormula scalingFormula, bool useOverdrawMultiplier, LengthUnits lengthUnits, int lengthUnitsDigitCount,
            GridLineProperties lineProperties, GridLineProperties originProperties, GridLabels labels, GridLabels labelBackdrop,
            Color labelBackdropColor, float labelBackdropOpacity, string labelFontName, float labelFontSize, Color labelColor,
            Color alternateLabelColor, GridLabels alternatingLabels, bool swapAlternatingColors, int labelZOrder)
        {
            ScalingFormula = scalingFormula ?? throw new ArgumentNullException(nameof(scalingFormula));
            UseOverdrawMultiplier = useOverdrawMultiplier;
            LengthUnits = lengthUnits;
            LengthUnitsDigitCount = lengthUnitsDigitCount;
            LineProperties = lineProperties ?? throw new ArgumentNullException(nameof(lineProperties));
            OriginProperties = originProperties ?? throw new ArgumentNullException(nameof(originProperties));
            Labels = labels;
            LabelBackdrop = labelBackdrop;
            LabelBackdropColor = labelBackdropColor;
            LabelBackdropOpacity = labelBackdropOpacity;
            LabelFontName = labelFontName;
            LabelFontSize = labelFontSize;
            LabelColor = labelColor;
            AlternateLabelColor = alternateLabelColor;
            AlternatingLabels = alternatingLabels;
            SwapAlternatingColors = swapAlternatingColors;
            LabelZOrder = labelZOrder;
        }

        public GridCellScalingFormula ScalingFormula { get; }
        public bool UseOverdrawMultiplier { get; }
        public LengthUnits LengthUnits { get; }
        public int LengthUnitsDigitCount { get; }
        public GridLineProperties LineProperties { get; }
        public GridLineProperties OriginProperties { get; }
        public GridLabels Labels { get; }
        public GridLabels LabelBackdrop { get; }
        public Color LabelBackdropColor { get; }
        public float LabelBackdropOpacity { get; }
        public string LabelFontName { get; }
        public float LabelFontSize { get; }
        public Color LabelColor { get; }
        public Color AlternateLabelColor { get; }
        public GridLabels AlternatingLabels { get; }
        public bool SwapAlternatingColors { get; }
        public int LabelZOrder { get; }

        /// <summary>
        /// The cell size of the last build, in native units.
        /// </summary>
        public double CellSize { get; set; }

        /// <summary>
        /// The first vertical line of the last build, in native units.
        /// </summary>
        public double MinimumX { get; set; }

        /// <summary>
        /// The first horizontal line of the last build, in native units.
        /// </summary>
        public double MinimumY { get; set; }

        public bool IsFinishedBuilding { get; set; }

        /// <summary>
        /// The grid intersection nearest to the point, from the lines of the last build.
        /// </summary>
        public Point2d GetClosestPoint(Point2d point)
        {
            if (CellSize <= 0)
            {
                return point;
            }

            return new Point2d(
                MinimumX + Math.Round((point.X - MinimumX) / CellSize) * CellSize,
                MinimumY + Math.Round((point.Y - MinimumY) / CellSize) * CellSize);
        }
    }
}
