/*
 * Checks that plotting options written by one PlottingOptionsFileSource are read back by another
 * in the same temporary folder, and that an unreadable file yields the shared DefaultPlotOptions
 * instance. It also checks that DoNotConveyChanged fires only when the conveyer flag flips, and
 * that a source serves its cached options until SettingsManager.OnPlottingOptionsChanged is
 * called.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Xunit;

namespace Quaneren.Tests.PresentationCoreData
{
    [Collection(SettingsManagerCollection.Name)]
    public class PlottingOptionsFileSourceTests : SettingsFolder
    {
        [Fact]
        public void UpdatedOptionsAreReadBackFromTheFile()
        {
            // A separate instance writes, so the read below must come from the file and not from
            // one object's memory.
            new PlottingOptionsFileSource(Folder).Update(new PlotOptions(distanceBeyondNest: 5.5, doNotAdvanceConveyer: true, cutoffGap: 0.25));

            PlotOptions read = new PlottingOptionsFileSource(Folder).GetOptions();

            Assert.Equal(5.5, read.DistanceBeyondNest);
            Assert.True(read.DoNotAdvanceConveyer);
            Assert.Equal(0.25, read.CutoffGap);
        }

        [Fact]
        public void AnUnreadableFileGivesTheDefaults()
        {
            WriteUnreadable(PlottingOptionsFileSource.FileName);

            Assert.Same(PlottingOptionsFileSource.DefaultPlotOptions, new PlottingOptionsFileSource(Folder).GetOptions());
        }

        [Fact]
        public void DoNotConveyChangedIsRaisedOnlyWhenThatOptionChanges()
        {
            var source = new PlottingOptionsFileSource(Folder);
            source.GetOptions();
            int raised = 0;
            source.DoNotConveyChanged += (s, e) => raised++;

            source.Update(new PlotOptions(distanceBeyondNest: 4.0));
            Assert.Equal(0, raised);

            // Distance is still 4.0 and only the conveyer flag differs from the previous update,
            // so exactly one event is expected.
            source.Update(new PlotOptions(distanceBeyondNest: 4.0, doNotAdvanceConveyer: true));
            Assert.Equal(1, raised);
        }

        [Fact]
        public void CachedOptionsAreReadAgainAfterSettingsManagerReportsAChange()
        {
            var source = new PlottingOptionsFileSource(Folder);
            source.Update(new PlotOptions(distanceBeyondNest: 4.0));
            new PlottingOptionsFileSource(Folder).Update(new PlotOptions(distanceBeyondNest: 7.0));

            // The second instance wrote 7.0 to the file, but this source still returns the 4.0
            // from its own update.
            Assert.Equal(4.0, source.GetOptions().DistanceBeyondNest);

            SettingsManager.OnPlottingOptionsChanged();

            Assert.Equal(7.0, source.GetOptions().DistanceBeyondNest);
        }
    }
}
