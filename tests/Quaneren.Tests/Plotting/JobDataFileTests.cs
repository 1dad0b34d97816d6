/*
 * Checks that a JobDataFile, wired into a job through the Job.DataCollection and
 * Job.JobDataComplete delegate shapes, writes one XML summary per job. The test calls the collect
 * delegate first, with the project, a tool map and name/value custom data, and then the complete
 * delegate with the outcome flags, durations, timeline and a usage reader. It then reads back the
 * only file in the folder. Each test instance gets its own temporary folder, which is removed when
 * the instance is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Core.Data;
using Xunit;
using Copy = Quaneren.Core.Nesting.Pattern.Copy;

namespace Quaneren.Tests.Plotting
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose afterwards, so every test's
    /// output folder is deleted, including any subfolders.
    /// </summary>
    public class JobDataFileTests : IDisposable
    {
        /// <summary>
        /// A GUID-named path under the temp folder keeps runs apart. It is only named here and
        /// never created, so WriteJobData has to create the folder itself.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jobdata-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>
        /// PlotJobManager hands the writer to the job's two callbacks; a job's end writes one file
        /// (into a folder not made yet) holding what they passed.
        /// </summary>
        [Fact]
        public void JobsEndWritesItsSummaryFile()
        {
            // This is the smallest project that still has a current material: one default
            // template, one 140-wide roll and an empty nest on that roll.
            var template = Library.GetDefaultMaterialTemplate();
            var roll = new RollInstance(template, new PositiveDouble(140));
            var project = new PresentationProject(new Pattern[0], new MaterialCollection(new[] { template }, new[] { roll }),
                new List<Nest> { new Nest(roll, new Copy[0]) }, Project.DefaultToolReferenceMap, Project.SavedState.NotPersisted);
            // The second argument becomes the <Project> element and also the start of the file
            // name, as the asserts below check.
            var jobDataFile = new JobDataFile(_folder, "Sofa");
            string written = null;
            Job.DataCollection collect = jobDataFile.CollectJobData;
            // The lambda keeps the returned path so the file name can be checked against the
            // folder and project name.
            Job.JobDataComplete complete = (started, succeeded, table, pause, eStop, timeLine, readUsage) =>
                written = jobDataFile.WriteJobData(started, succeeded, table, pause, eStop, timeLine, readUsage);

            collect(project, new ToolMap(), new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Order", "A-17") });
            // The two events are passed out of order, a fault at 100 s before the start at 0 s.
            // The usage reader is a callback whose TotalRunTime of 7200 should appear under
            // MachineUsage.
            complete(true, false, TimeSpan.FromSeconds(90), TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(5),
                new List<PlotTimeLineEvent>
                {
                    new PlotTimeLineEvent(PlotTimelineEventType.PlotterFault, TimeSpan.FromSeconds(100), 5, "Drive lost"),
                    new PlotTimeLineEvent(PlotTimelineEventType.Start, TimeSpan.Zero),
                }.AsReadOnly(),
                () => new UserDataSettings { TotalRunTime = 7200 });

            // Single() also asserts that exactly one file was written.
            var root = XDocument.Load(Directory.GetFiles(_folder).Single()).Root;
            Assert.StartsWith(Path.Combine(_folder, "Sofa "), written);
            Assert.Equal("Sofa", (string)root.Element("Project"));
            Assert.Equal(project.CurrentMaterialName, (string)root.Element("Material"));
            var data = root.Element("CustomData").Element("Data");
            Assert.Equal(("Order", "A-17"), ((string)data.Attribute("Name"), data.Value));
            Assert.True((bool)root.Element("Started"));
            Assert.False((bool)root.Element("Succeeded"));
            Assert.Equal(TimeSpan.FromSeconds(90), (TimeSpan)root.Element("TableActive"));
            Assert.Equal(TimeSpan.FromSeconds(10), (TimeSpan)root.Element("PauseActive"));
            Assert.Equal(TimeSpan.FromSeconds(5), (TimeSpan)root.Element("EStopActive"));
            var events = root.Element("TimeLine").Elements("Event").ToList();
            // The file lists the events by elapsed time: Start at 0 s comes before the fault at
            // 100 s.
            Assert.Equal(new[] { "Start", "PlotterFault" }, events.Select(e => (string)e.Attribute("Type")));
            // Only fault events carry a Fault attribute; the Start event has none.
            Assert.Null(events[0].Attribute("Fault"));
            Assert.Equal(TimeSpan.FromSeconds(100), (TimeSpan)events[1].Attribute("Elapsed"));
            // The expected text joins the event type, the code 5 and the message passed in. The
            // message is also kept as the element's value.
            Assert.Equal("PlotterFault: Fault 5 (Drive Fault) Drive lost", (string)events[1].Attribute("Fault"));
            Assert.Equal("Drive lost", events[1].Value);
            Assert.Equal(7200u, (uint)root.Element("MachineUsage").Element("TotalRunTime"));
        }
    }
}
