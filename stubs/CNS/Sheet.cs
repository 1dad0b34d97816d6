// Stand-in for the Forge nesting engine CNS (no registry serves it): the sheet handle, also reachable
// as CNS.Sheet through `using CNS;` (Quaneren.Nesting's SizedSheet names it that way, the rest of its
// Forge code as the nested Quaneren.Nesting.Forge.CNS.Sheet, which derives from this one).
using System;
using System.Collections.Generic;

namespace CNS
{
    /// <summary>
    /// A sheet of a launching order: a width by height rectangle from (0, 0), or a polygon, with
    /// its gaps, defects, quality zones, priority and user string.
    /// </summary>
    public abstract class Sheet
    {
        internal readonly int Multiplicity;
        internal double Width;
        internal double Height;
        internal Pt[] Contour;
        internal double GapLeft;
        internal double GapBottom;
        internal double GapRight;
        internal double GapTop;
        internal double GapContour;
        internal string UserString = string.Empty;
        internal int Priority;
        internal double DefectGap;
        internal readonly List<Box> Defects = new List<Box>();
        internal readonly List<Tuple<int, Box>> QualityZones = new List<Tuple<int, Box>>();

        internal Sheet(int multiplicity)
        {
            Multiplicity = Math.Max(0, multiplicity);
        }

        internal void SetGaps(double left, double bottom, double right, double top, double contour)
        {
            GapLeft = Math.Max(0, left);
            GapBottom = Math.Max(0, bottom);
            GapRight = Math.Max(0, right);
            GapTop = Math.Max(0, top);
            GapContour = Math.Max(0, contour);
        }

        /// <summary>The sheet's outer bounds: the rectangle, or the polygon's bounds.</summary>
        internal Box Bounds => Contour == null ? new Box(0, 0, Width, Height) : Box.Of(Contour);
    }
}
