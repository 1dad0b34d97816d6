/*
 * Builds a JobAutomationManager over patterns that differ only in convey distance, then steps it
 * with NextIteration. The tests check the iteration count, completion, and how the first stored
 * fiducial marks are shifted by the distance already conveyed.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Core.UndoRedo;
using Xunit;

namespace Quaneren.Tests.PlottingUI
{
    /// <summary>
    /// Automated print shot runs: one iteration per pattern, and the marks the user placed for the
    /// first pattern follow the material as it is conveyed past the patterns already plotted.
    /// </summary>
    public class JobAutomationManagerTests
    {
        /// <summary>
        /// Each argument becomes one AutomatablePattern, so the number of distances sets
        /// TotalIterations.
        /// </summary>
        private static JobAutomationManager MakeManager(params double[] conveyDistances)
        {
            var patterns = new List<AutomatablePattern>();
            foreach (var distance in conveyDistances)
            {
                // Only the convey distance matters here; the first two constructor arguments are
                // passed as null.
                patterns.Add(new AutomatablePattern(null, null, distance));
            }

            // The manager gets its own undo history, started with a prime entry.
            var undoManager = new Manager(new PrimeReport("Start", "", "", ""));
            return new JobAutomationManager(undoManager, 1, patterns, PatternTypeForPrintShot.LargeMultiple);
        }

        [Fact]
        public void MarksMoveBackByTheConveyDistanceOfThePatternsAlreadyPlotted()
        {
            var manager = MakeManager(100, 50, 30);
            // These marks are set before any iteration, so they apply to the first pattern.
            manager.TrySetUserDefinedMasterFiducialLocations(new[] { new Point2d(400, 10), new Point2d(420, 80) });

            manager.NextIteration();
            manager.NextIteration();
            var locations = manager.GetCurrentUserDefinedMasterFiducialLocations(out var offset);

            // After two iterations the offset is 100 + 50 = 150, the convey distances of the first
            // two patterns. The third pattern's 30 is not counted yet.
            Assert.Equal(150, offset);
            // Each mark moves back in X by the offset, for example 400 − 150 = 250, while Y stays
            // as placed.
            Assert.Equal(new Point2d(250, 10), locations[0]);
            Assert.Equal(new Point2d(270, 80), locations[1]);
        }

        [Fact]
        public void OnlyTheFirstMarksAreKept()
        {
            var manager = MakeManager(100, 50);
            manager.TrySetUserDefinedMasterFiducialLocations(new[] { new Point2d(400, 10) });
            // The second call is ignored because marks are already stored.
            manager.TrySetUserDefinedMasterFiducialLocations(new[] { new Point2d(5, 5) });

            var locations = manager.GetCurrentUserDefinedMasterFiducialLocations(out var offset);

            // No iteration has run yet, so the offset is 0 and the marks come back unmoved.
            Assert.Equal(0, offset);
            Assert.Equal(new[] { new Point2d(400, 10) }, locations);
        }

        [Fact]
        public void EachPatternIsOneIteration()
        {
            var manager = MakeManager(100, 50, 30);

            Assert.Equal(3, manager.TotalIterations);
            manager.NextIteration();
            manager.NextIteration();
            Assert.False(manager.IsCompleted);
            // CurrentNumber counts from 1, so after two steps it reads 3, the last of three
            // patterns.
            Assert.Equal(3, manager.CurrentNumber);
            manager.NextIteration();
            Assert.True(manager.IsCompleted);
            // Once completed, there is no current pattern and the call returns null.
            Assert.Null(manager.GetCurrentPattern());
        }
    }
}
