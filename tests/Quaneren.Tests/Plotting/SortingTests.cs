/*
 * Checks four rules of plot sorting and tool mounting, each fact building its own objects with
 * nothing shared: a priority list refuses a process type it already holds, an options-only tool
 * reference container returns the same container type for new options, a pattern is found in a
 * later frame, and a container with one pen and two steered mount points turns away a second
 * Steered1 tool.
 */
using System;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.Sorting;
using Xunit;

namespace Quaneren.Tests.Plotting
{
    public class SortingTests
    {
        [Fact]
        public void ProcessPriorityListAddRangeRejectsAProcessTypeAlreadyListed()
        {
            var list = new ProcessPriorityList(new ProcessTypeProcessListItem(ProcessType.Cut));

            // The list already holds Cut from its constructor, so a range that lists Cut again
            // throws.
            Assert.Throws<ArgumentException>(() => list.AddRange(new ProcessListItem[] { new ProcessTypeProcessListItem(ProcessType.Cut) }));
            // The failed AddRange adds nothing, so only the constructor's item remains.
            Assert.Single(list);
        }

        [Fact]
        public void AnOptionsOnlyToolReferenceContainerTakesNewSortingOptions()
        {
            var container = new ToolReferencePriorityListContainer(new SortingOptions());

            var changed = container.WithSortingOptions(new SortingOptions(columnWidth: 10));

            Assert.IsType<ToolReferencePriorityListContainer>(changed);
        }

        [Fact]
        public void APatternInTheFirstPassOfALaterFrameIsUpcoming()
        {
            var options = new SortingOptions();
            var id = Guid.NewGuid();
            // Each frame holds one grouping list with one pattern named p, whose only element is
            // 1, in a 10 by 10 frame.
            ConveyerFrame<int> Frame(Guid patternId) => new ConveyerFrame<int>(new[]
            {
                new PatternGroupingList<int>(new[] { new PatternElements<int>(new PlotPatternInfo("p", patternId, false), new[] { 1 }) }, options)
            }, new Quaneren.Core.Mathematics.NonnegativeDouble(10), new Quaneren.Core.Mathematics.NonnegativeDouble(10), options);
            var frames = new ConveyerFrames<int>(new[] { Frame(Guid.NewGuid()), Frame(id) }, options);

            // Asked from index 0 and 0, the id sits only in the second frame.
            Assert.True(frames.IsPatternInAnUpcomingFrame(0, 0, id));
        }

        [Fact]
        public void AMountedSteeredToolKeepsItsSlotAfterMoreToolsAreMounted()
        {
            var container = new MountPointsContainer(new[] { Plotter.DefaultPenMountPoint, Plotter.DefaultSteeredMountPoint, Plotter.DefaultSteeredMountPoint });
            NotchTool Steered() => new NotchTool("Steered", NotchTool.DefaultColor, NotchTool.DefaultWidth, null, ToolMountConstraint.Steered1);

            Assert.True(container.MountTool(Steered()));
            // A marking tool mounted in between does not free the steered tool's slot.
            Assert.True(container.MountTools(new Tool[] { new MarkingTool() }));

            // The one steered slot is taken, so a second steered tool waits for the next pass.
            Assert.False(container.MountTool(Steered()));
        }
    }
}
