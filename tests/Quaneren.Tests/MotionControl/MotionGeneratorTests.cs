using System.Linq;
using Quaneren.MotionControl.Engine;
using Quaneren.MotionControl.Engine.Elements;
using Quaneren.MotionControl.Engine.MotionGeneration;
using Xunit;

namespace Quaneren.Tests.MotionControl
{
    public class MotionGeneratorTests
    {
        // Gantry tool 0: 10 units/s, 5 units/s² both ways, no short-element reduction.
        private static MotionSettings Settings()
        {
            var profile = new ToolProfile(true, true, 5, 5, 10, 40, 40, 4, 0, new[] { 0.0, 1.0 }, new[] { 1.0, 1.0 });
            var tool = new ToolInstance("Steered 1", profile, Point.Zero, 0, 0, 0);
            var gantry = new MotionConsumer(ConsumerType.Gantry, profile, new[] { tool }, 0.001, 0.001);
            return new MotionSettings(new[] { gantry }, 0.1);
        }

        [Fact]
        public void TangentLinesShareOneProfileAndACornerStops()
        {
            // 50 + 50 straight on (one trapezoid over 100: 2 s up, 8 s at 10, 2 s down), a quarter
            // turn, then 50 on its own (2 + 3 + 2 s), then tool up and the end of the job.
            var copy = new Copy(new Element[]
            {
                new Line(new Point(0, 0), new Point(50, 0), 0, 0),
                new Line(new Point(50, 0), new Point(100, 0), 0, 0.25),
                new Line(new Point(100, 0), new Point(100, 50), 0, 0),
                new Command(Constants.RaiseToolCommand, 0, ConsumerType.Gantry),
                new Command(Constants.EndJobCommand, string.Empty, 0, -1)
            });

            var containers = MotionGenerator.CreateVelocityProfiles(new[] { copy }, Settings());

            var times = containers.Select(c => c.Profiles.Values.Sum(p => p.Profile.GetTotalTime())).ToList();
            Assert.Equal(6, times[0], 6);
            Assert.Equal(6, times[1], 6);
            Assert.Equal(7, times[2], 6);
            Assert.Equal(19, times.Sum(), 6);
            Assert.Equal(0, containers[1].Profiles[ConsumerType.Gantry].Profile.EndVelocity, 6);
        }
    }
}
