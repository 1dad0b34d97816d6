using System;
using System.IO;
using System.Threading.Tasks;
using PlotterController;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Printing;
using Quaneren.Plotting;
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.Drivers;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;
using Xunit;

namespace Quaneren.Tests.Plotting
{
    /// <summary>
    /// A plot job's driver against the table controller stand-in (stubs/PlotterController), reached
    /// through the plotter's connection pointed at this machine, as PatternSmith's plot job runs it.
    /// </summary>
    public class PlotJobAgainstControllerTests
    {
        private sealed class Settings : IPlottingCommandSettings
        {
            public bool DropGripperWhenPlottingVerticalLines { get; set; }
            public NozzleRowOption SelectedPrinterNozzleRow { get; set; }
        }

        private sealed class Source : IPlotterSource
        {
            public void ReplacePlotter(Plotter oldPlotter, Plotter newPlotter) { }
        }

        private static ControllerStandIn StartController(bool conveyor, bool sheetFeed)
        {
            var controller = new ControllerStandIn(0, conveyor, sheetFeed, kinematix: true, log: TextWriter.Null);
            controller.Start();
            return controller;
        }

        // A Kinematix table: the ExtraTech provider's static tables name entity types, which do not
        // load without WPF.
        private static PolarisDriver MakeDriver(int port)
        {
            var connection = ConnectionInfo.BuildFromManualKinematixPlotterSetup("Table", "SN1", new TcpIPChannelInfo("127.0.0.1", port), QuanerenPlotterType.QuanerenM4);
            var plotter = (QuanerenRectangularPlotter)PlotterFactory.MakePlotter(new[] { Plotter.DefaultPenMountPoint, Plotter.DefaultSteeredMountPoint }, connection, new QueryMachineInfoResult(), new QueryControllerSettingsResult(), new PositiveDouble(72), new PositiveDouble(120), new PositiveDouble(60), new PositiveDouble(45), new PositiveDouble(30), new PositiveDouble(160));
            var labels = new LabelPrintingPlottingDataSource(plotter, null, false);
            return new PolarisDriver(new Source(), plotter, null, new Settings(), labels, false, false);
        }

        [Fact]
        public async Task TableJobRunsToCompletedAndReportsItsPattern()
        {
            var pattern = Guid.NewGuid();
            Guid ended = Guid.Empty;

            using (var controller = StartController(conveyor: false, sheetFeed: false))
            using (var driver = MakeDriver(controller.Port))
            {
                driver.PatternEnded += (sender, e) => ended = e.Value;

                Assert.Equal(InitializationResult.Ready, await driver.InitializeAsync());
                var machineInfo = await driver.QueryMachineInfo();
                Assert.Equal(ControllerStandIn.FirmwareVersion, machineInfo.FirmwareVersion);
                Assert.Equal(120f, machineInfo.TableLength);

                var result = await driver.ExecuteJobComponentAsync((home, origin) => new[]
                {
                    "start_pattern " + pattern,
                    "move 0.000000 0.000000",
                    "line 10.000000 0.000000 0.000000",
                    "end_pattern " + pattern,
                });

                Assert.Equal(PlotResult.Completed, result);
                Assert.Equal(pattern, ended);
            }
        }

        [Fact]
        public async Task GantryClearAfterAConveyorFrameReachesTheSubscriber()
        {
            using (var controller = StartController(conveyor: true, sheetFeed: true))
            using (var driver = MakeDriver(controller.Port))
            {
                var gantryClear = new TaskCompletionSource<bool>();
                driver.GantryClearEvent += (sender, e) => gantryClear.TrySetResult(true);

                Assert.Equal(InitializationResult.Ready, await driver.InitializeAsync());
                var _ = driver.ExecuteJobComponentAsync((home, origin) => new[]
                {
                    "move 0.000000 0.000000",
                    "line 10.000000 0.000000 0.000000",
                    "#endconveyorframe 30.000000",
                }, jobFinalizationMode: PolarisDriver.JobFinalizationMode.ConveyorFrame);

                Assert.Same(gantryClear.Task, await Task.WhenAny(gantryClear.Task, Task.Delay(30000)));
            }
        }
    }
}
