/*
 * An immutable pair of an integer index and a 2D center point.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.CadShotVision.IO
{
  internal class OriginalPatternInfo
  {
    public OriginalPatternInfo(int index, Point2d center)
    {
      Index = index;
      Center = center;
    }

    public int Index { get; }
    public Point2d Center { get; }
  }
}
