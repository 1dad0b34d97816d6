/*
 * ParentedPattern records a pattern's offset from its ancestors. PrintShotConveyorFrame groups
 * such patterns with a frame width and a convey distance.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using System.Collections.Generic;

namespace Quaneren.PrintedGraphics
{
    public class ParentedPattern
    {
        public ParentedPattern(Pattern pattern, Pattern parent)
        {
            Pattern = pattern;
            OffsetFromParent = pattern.Location - parent.Location;
        }

        public ParentedPattern(Pattern pattern, ParentedPattern parent)
        {
            Pattern = pattern;
            // Adding the parent's own offset makes the offset relative to the root of the chain.
            // With a root at (0,0), a parent at (5,0) and a child at (7,2), the child's offset is
            // (7,2) − (5,0) + (5,0) = (7,2).
            OffsetFromParent = pattern.Location - parent.Pattern.Location + parent.OffsetFromParent;
        }

        public Pattern Pattern { get; }
        public Point2d OffsetFromParent { get; }
    }

    public class PrintShotConveyorFrame
    {
        public PrintShotConveyorFrame(IReadOnlyList<ParentedPattern> patterns, double frameWidth, double conveyDistance)
        {
            Patterns = patterns;
            FrameWidth = frameWidth;
            ConveyDistance = conveyDistance;
        }

        public IReadOnlyList<ParentedPattern> Patterns { get; }
        public double FrameWidth { get; }
        public double ConveyDistance { get; }

    }
}
