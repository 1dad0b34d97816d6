using System.Linq;
using Quaneren.MotionControl.Engine;
using Quaneren.MotionControl.Engine.Elements;
using Quaneren.MotionControl.Engine.MotionGeneration;
using Xunit;

namespace Quaneren.Tests.MotionControl
{
    public class BezierSegmentFactoryTests
    {
        [Fact]
        public void SCurveIsSplitAtItsInflectionIntoSegmentsCoveringTheWholeLength()
        {
            // An S curve from (0,0) to (30,0), inflecting at its middle; the angle change to the
            // next element belongs to the last piece only.
            var curve = new Bezier(new Point(0, 0), new Point(10, 10), new Point(20, -10), new Point(30, 0), 0, 0.1);

            var elements = BezierSegmentFactory.SubdivideBezier(curve, false, 0, 0, false, 0.005);

            var segments = elements.OfType<BezierSegment>().ToList();
            Assert.True(segments.Count >= 2);
            Assert.Equal(curve.GetArcLength(), segments.Sum(s => s.GetLength(ConsumerType.Gantry)), 3);
            Assert.Equal(0.1, segments.Last().NextElementAngleChange);
            Assert.All(segments.Take(segments.Count - 1), s => Assert.Equal(0, s.NextElementAngleChange));

            // The pieces are what the time estimate feeds the motion engine: each gets a profile
            // with a finite, positive time.
            var profile = new ToolProfile(true, true, 5, 5, 10, 40, 40, 4, 0, new[] { 0.0, 1.0 }, new[] { 1.0, 1.0 });
            var gantry = new MotionConsumer(ConsumerType.Gantry, profile, new[] { new ToolInstance("Mark", profile, Point.Zero, 0, 0, 0) }, 0.001, 0.001);
            var copy = new Copy(elements.Concat(new Element[] { new Command(Constants.RaiseToolCommand, 0, ConsumerType.Gantry) }).ToArray());
            var containers = MotionGenerator.CreateVelocityProfiles(new[] { copy }, new MotionSettings(new[] { gantry }, 0.1));
            var times = containers.Take(elements.Count).Select(c => c.Profiles[ConsumerType.Gantry].Profile.GetTotalTime()).ToList();
            Assert.All(times, t => Assert.True(t > 0 && !double.IsInfinity(t) && !double.IsNaN(t)));
        }
    }
}
