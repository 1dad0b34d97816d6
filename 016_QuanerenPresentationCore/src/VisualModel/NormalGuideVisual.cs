/*
 * Builds four guide lines in view coordinates, running from a gap around the guide's point out to
 * the view edges: left to x 0, right to the view width, up to y 0 and down to the view height.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel.Handles;

namespace Quaneren.Presentation.Core.VisualModel
{
    public class NormalGuideVisual : GuideVisual
    {
        public NormalGuideVisual(Point2d point, params Shape[] shapes)
            : base(point, shapes)
        {
        }

        public override IEnumerable<ContinuousEntity> MakeEntities(IToolHost host)
        {
            Point position = host.CanvasManager.GetViewPosition(Point);
            // The gap is half of Size.Width plus the handle Tolerance, plus 1 more below: with
            // width 7 and tolerance 6 each line starts 10.5 units from the point.
            double halfSize = Size.Width / 2 + GeometryHandle.Tolerance;

            yield return MakeLineEntity(host, position.X - halfSize - 1, position.Y, 0, position.Y);
            yield return MakeLineEntity(host, position.X + halfSize + 1, position.Y, host.ViewSize.Width, position.Y);
            yield return MakeLineEntity(host, position.X, position.Y - halfSize - 1, position.X, 0);
            yield return MakeLineEntity(host, position.X, position.Y + halfSize + 1, position.X, host.ViewSize.Height);
        }
    }
}
