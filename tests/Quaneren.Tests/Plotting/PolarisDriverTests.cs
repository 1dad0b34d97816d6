using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
    public class PolarisDriverTests
    {
        /// <summary>
        /// A table controller on 127.0.0.1 that answers the driver's CRLF lines the way the
        /// controller does; what it answers to the job's end line is up to the test.
        /// </summary>
        private sealed class FakeController : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly string _jobEndLine;
            private readonly string _jobEndReply;
            public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();

            public FakeController(string jobEndLine, string jobEndReply)
            {
                _jobEndLine = jobEndLine;
                _jobEndReply = jobEndReply;
                _listener.Start();
                Task.Run(AcceptLoop);
            }

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            private async Task AcceptLoop()
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await _listener.AcceptTcpClientAsync(); }
                    catch { return; }
                    var _ = Task.Run(() => Serve(client));
                }
            }

            private void Serve(TcpClient client)
            {
                using (client)
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream, Encoding.ASCII))
                {
                    var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    string line;
                    try
                    {
                        while ((line = reader.ReadLine()) != null)
                        {
                            line = line.Trim();
                            Received.Enqueue(line);
                            foreach (var reply in Reply(line))
                                writer.WriteLine(reply);
                        }
                    }
                    catch (IOException) { }
                }
            }

            private IEnumerable<string> Reply(string line)
            {
                if (line.Equals("Machine_Status", StringComparison.OrdinalIgnoreCase)) yield return "FAULT 0";
                else if (line.Equals("#GetCtrlState", StringComparison.OrdinalIgnoreCase)) yield return "CTRLSTATE 0";
                else if (line.Equals("$Online", StringComparison.OrdinalIgnoreCase))
                {
                    // The operator then presses start on the table.
                    yield return "ONLINE";
                    yield return "START";
                }
                else if (line.Equals("$Start", StringComparison.OrdinalIgnoreCase)) yield return "START";
                else if (line.Equals("#GetXY", StringComparison.OrdinalIgnoreCase)) yield return "XY (0.000, 0.000)";
                else if (line.Equals(_jobEndLine, StringComparison.OrdinalIgnoreCase)) yield return _jobEndReply;
            }

            public void Dispose() => _listener.Stop();
        }

        private sealed class Settings : IPlottingCommandSettings
        {
            public bool DropGripperWhenPlottingVerticalLines { get; set; }
            public NozzleRowOption SelectedPrinterNozzleRow { get; set; }
        }

        private sealed class Source : IPlotterSource
        {
            public void ReplacePlotter(Plotter oldPlotter, Plotter newPlotter) { }
        }

        // A Kinematix table: the ExtraTech provider's static tables name entity types, which do
        // not load without WPF.
        private static PolarisDriver MakeDriver(int port)
        {
            var connection = ConnectionInfo.BuildFromManualKinematixPlotterSetup("Table", "SN1", new TcpIPChannelInfo("127.0.0.1", port), QuanerenPlotterType.QuanerenM4);
            var plotter = (QuanerenRectangularPlotter)PlotterFactory.MakePlotter(new[] { Plotter.DefaultPenMountPoint, Plotter.DefaultSteeredMountPoint }, connection, new QueryMachineInfoResult(), new QueryControllerSettingsResult(), new PositiveDouble(72), new PositiveDouble(120), new PositiveDouble(60), new PositiveDouble(45), new PositiveDouble(30), new PositiveDouble(160));
            var labels = new LabelPrintingPlottingDataSource(plotter, null, false);
            return new PolarisDriver(new Source(), plotter, null, new Settings(), labels, false, false);
        }

        [Fact]
        public async Task JobRunsThroughOnlineStartAndEndTable()
        {
            using (var controller = new FakeController("#endtable", "ENDTABLE"))
            using (var driver = MakeDriver(controller.Port))
            {
                Assert.Equal(InitializationResult.Ready, await driver.InitializeAsync());

                var result = await driver.ExecuteJobComponentAsync((home, origin) => new[] { "move 0.000000 0.000000", "line 10.000000 0.000000 0.000000" });

                Assert.Equal(PlotResult.Completed, result);
                Assert.Contains("$Online", controller.Received);
                Assert.Contains("line 10.000000 0.000000 0.000000", controller.Received);
            }
        }

        [Fact]
        public async Task FaultDuringTheJobEndsItAsFaulted()
        {
            using (var controller = new FakeController("#endtable", "FAULT 5"))
            using (var driver = MakeDriver(controller.Port))
            {
                Assert.Equal(InitializationResult.Ready, await driver.InitializeAsync());

                var result = await driver.ExecuteJobComponentAsync((home, origin) => new[] { "move 0.000000 0.000000", "line 10.000000 0.000000 0.000000" });

                Assert.Equal(PlotResult.Faulted, result);
            }
        }

        /// <summary>
        /// The table controller stand-in (stubs/PlotterController), reached through the plotter's
        /// connection pointed at this machine, as PatternSmith's plot job runs it.
        /// </summary>
        private static ControllerStandIn StartController(bool conveyor, bool sheetFeed)
        {
            var controller = new ControllerStandIn(0, conveyor, sheetFeed, kinematix: true, log: TextWriter.Null);
            controller.Start();
            return controller;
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
