using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Quaneren.Presentation.Pattern.Tools.Optimizing;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using Xunit;

namespace Quaneren.Tests.PatternEditor
{
    public class ToolGeometryTests
    {
        // The duplicate-offset tool multiplies its offset by EntityHelpers.GetSign of the cursor
        // point and hands it to Core's offset, which for a line expands it by that signed width:
        // the copy must land on the side the cursor is on.
        [Theory]
        [InlineData(3.0)]
        [InlineData(-3.0)]
        public void OffsetSignPutsTheCopyOnTheCursorSide(double cursorY)
        {
            var line = new Line2d(new Point2d(0, 0), new Point2d(10, 0));
            var path = new Poly2d(new[] { line.A, line.B }, false);

            var sign = EntityHelpers.GetSign(path, new Point2d(5, cursorY));
            var copy = line.Expand(2 * sign, false, false);

            Assert.Equal(2 * Math.Sign(cursorY), copy.A.Y, 6);
            Assert.Equal(2 * Math.Sign(cursorY), copy.B.Y, 6);
        }

        // At the first point of a closed poly the handle's tangent bisects the closing and the
        // first segment. Here they run up-left and down-left, so the tangent points left (pi),
        // although their angles (about +143 and -143 degrees) average to 0.
        [Fact]
        public void ClosedPolyTangentAtTheFirstPointBisectsAcrossTheWrapAround()
        {
            var triangle = new PolyEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers,
                new[] { new Point2d(0, 0), new Point2d(-4, 3), new Point2d(4, 3), new Point2d(0, 0) });

            var angle = EntityHelpers.GetTangentAngle(triangle, 0);

            Assert.Equal(-1, Math.Cos(angle), 6);
        }

        // Dragging a point of a polyline or spline keeps it at least 0.0195 from its neighbours:
        // too close to one it is pushed away along the drag, and the drag is refused when that
        // push brings it too close to the other neighbour.
        [Fact]
        public void DraggedPointKeepsTheMinimumLengthToItsNeighbours()
        {
            var points = new List<Point2d> { new Point2d(0, 0), new Point2d(1, 0), new Point2d(2, 0) };
            var crowded = new List<Point2d> { new Point2d(0, 0), new Point2d(1, 0), new Point2d(0.03, 0) };

            var pushed = points.GetPointConstrainedToMinimumLength(1, new Point2d(0.01, 0));
            var refused = crowded.GetPointConstrainedToMinimumLength(1, new Point2d(0.01, 0));
            var end = points.GetPointConstrainedToMinimumLength(2, new Point2d(1, 0.005));
            var free = points.GetPointConstrainedToMinimumLength(1, new Point2d(1, 0.5));

            Assert.Equal(0.0195, pushed.Value.X, 6);
            Assert.Equal(0, pushed.Value.Y, 6);
            Assert.Null(refused);
            Assert.Equal(0.0195, end.Value.Y, 6);
            Assert.Equal(new Point2d(1, 0.5), free.Value);
        }

        // The anchor tool's stored reference (Mark 0 by default) may name a tool the collection no
        // longer has; the settings must then offer the first tool that suits the anchor style.
        [Fact]
        public void AnchorSettingsFallBackWhenTheStoredToolIsGone()
        {
            var drill = new DrillTool();
            var source = (IPresentationSettingsSource) new SettingsSourceProxy(new ToolCollection { drill }).GetTransparentProxy();
            var settings = new AnchorCreationToolSettings { SettingsSource = source };

            Assert.Same(drill, settings.SelectedTool);
        }

        // Answers ToolCollection with the given tools and every other member with null.
        private sealed class SettingsSourceProxy : RealProxy
        {
            private readonly ToolCollection _tools;

            public SettingsSourceProxy(ToolCollection tools) : base(typeof(IPresentationSettingsSource))
            {
                _tools = tools;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage) msg;
                return new ReturnMessage(call.MethodName == "get_ToolCollection" ? _tools : null, null, 0, call.LogicalCallContext, call);
            }
        }

        // Unchecking the direction radio button while another mode is active must leave that
        // mode alone.
        [Fact]
        public void PlotPriorityModeIsKeptWhenDirectionIsUnchecked()
        {
            var settings = new PlotPriorityToolSettings { IsAssigningPrioritiesByClicking = true };

            settings.IsChangingElementDirection = false;

            Assert.Equal(PlotPriorityToolMode.AssignPriorityByClicking, settings.ToolMode);
        }

        // The seam style tool finds each corner from both entity orders, A-B at A's start and
        // B-A at B's end, which lie 0.005 apart but either side of x = 1; Distinct with the
        // comparer must keep one.
        [Fact]
        public void SeamCornersFoundFromBothEntityOrdersAreOneCorner()
        {
            var a = new PolyEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, new[] { new Point2d(0.998, 5), new Point2d(10, 5) });
            var b = new PolyEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, new[] { new Point2d(0, 10), new Point2d(1.003, 5) });

            var corners = new[] { SeamCorner.GetCorner(a, b), SeamCorner.GetCorner(b, a) }.Distinct(new SeamCornerComparer());

            Assert.Single(corners);
        }
    }
}
