/*
 * Drives PolarisDriver against controllers listening on the loopback address and checks the
 * results a job reaches. The simpler tests use FakeController, which answers a fixed set of
 * command lines plus a reply the test picks for the job's end line. The job tests use
 * ControllerStandIn, whose settings and machine info are queried the way a plot job would query
 * them before the driver runs. MakeDriver builds a plotter from a manual connection and wraps it
 * in a driver; ReadyDriver adds the controller settings query, initialization and the machine
 * info. The last two tests check the label and printer monitors through RecordingChannel, which
 * keeps every string posted for sending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using PlotterController;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting.LabelPrinting;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Printing;
using Quaneren.Plotting;
using Quaneren.Plotting.Channels;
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
            /// <summary>
            /// Port 0 lets the system pick a free port; Port reads the chosen one back once the
            /// listener has started.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly string _jobEndLine;
            private readonly string _jobEndReply;

            public FakeController(string jobEndLine, string jobEndReply)
            {
                _jobEndLine = jobEndLine;
                _jobEndReply = jobEndReply;
                _listener.Start();
                // The accept loop runs unawaited in the background, so the constructor returns as
                // soon as the listener is up.
                Task.Run(AcceptLoop);
            }

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            private async Task AcceptLoop()
            {
                while (true)
                {
                    TcpClient client;
                    // Stopping the listener in Dispose makes the pending accept throw, and that is
                    // the only way the loop ends.
                    try { client = await _listener.AcceptTcpClientAsync(); }
                    catch { return; }
                    // Each connection is served on its own task, so further connections are
                    // accepted meanwhile.
                    var _ = Task.Run(() => Serve(client));
                }
            }

            private void Serve(TcpClient client)
            {
                using (client)
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream, Encoding.ASCII))
                {
                    // CRLF line ends and AutoFlush make each reply reach the driver at once,
                    // without closing the stream.
                    var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    string line;
                    try
                    {
                        // ReadLine yields null when the driver closes its end, which ends the
                        // session; an IOException from a reset connection ends it too.
                        while ((line = reader.ReadLine()) != null)
                        {
                            line = line.Trim();
                            foreach (var reply in Reply(line))
                                writer.WriteLine(reply);
                        }
                    }
                    catch (IOException) { }
                }
            }

            /// <summary>
            /// Maps one trimmed command line, compared case-insensitively, to zero or more replies:
            /// an unknown line gets none, "$Online" gets two, and the job end line gets whatever
            /// the constructor was given, for example "FAULT 5" for "#endtable".
            /// </summary>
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

            /// <summary>
            /// Only the listener stops; connections already being served end when the driver closes
            /// them.
            /// </summary>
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

        // A Kinematix table, as the discovery wizard leaves it with the controller's tool settings,
        // or a table of the default dialect.
        private static PolarisDriver MakeDriver(int port, QueryControllerSettingsResult controllerSettings, out QuanerenRectangularPlotter plotter, bool kinematix = true)
        {
            var channel = new TcpIPChannelInfo("127.0.0.1", port);
            // A Kinematix table is set up with a serial number; the other dialect is a manual
            // setup marked as not Kinematix.
            var connection = kinematix ? ConnectionInfo.BuildFromManualKinematixPlotterSetup("Table", "SN1", channel, QuanerenPlotterType.QuanerenM4)
                                       : ConnectionInfo.BuildFromManualSetup("Table", channel, QuanerenPlotterType.QuanerenM4, QuanerenController.NotKinematix);
            // The plotter gets the default pen and steered mount points, empty machine info and
            // the given controller settings; the out parameter hands it back so tests can set and
            // read its machine info.
            plotter = (QuanerenRectangularPlotter)PlotterFactory.MakePlotter(new[] { Plotter.DefaultPenMountPoint, Plotter.DefaultSteeredMountPoint }, connection, new QueryMachineInfoResult(), controllerSettings, new PositiveDouble(72), new PositiveDouble(120), new PositiveDouble(60), new PositiveDouble(45), new PositiveDouble(30), new PositiveDouble(160));
            var labels = new LabelPrintingPlottingDataSource(plotter, null, false);
            return new PolarisDriver(new Source(), plotter, null, new Settings(), labels, false, false);
        }

        [Fact]
        public async Task FaultDuringTheJobEndsItAsFaulted()
        {
            using (var controller = new FakeController("#endtable", "FAULT 5"))
            using (var driver = MakeDriver(controller.Port, new QueryControllerSettingsResult(), out _))
            {
                // Initialization must reach Ready before a job; the fake answers the status,
                // control-state and online lines, sending START right after ONLINE.
                Assert.Equal(InitializationResult.Ready, await driver.InitializeAsync());

                var result = await driver.ExecuteJobComponentAsync((home, origin) => PolarisPlottingCommandProvider.MoveTo(10, 0));

                // The job's end line is answered with a fault reply, so the job ends as Faulted
                // rather than Completed.
                Assert.Equal(PlotResult.Faulted, result);
            }
        }

        [Fact]
        public async Task ACancelTheTableNeverAnswersTimesOutBackToReady()
        {
            using (var controller = new FakeController("#endtable", "ENDTABLE"))
            using (var driver = MakeDriver(controller.Port, new QueryControllerSettingsResult(), out _))
            {
                Assert.Equal(InitializationResult.Ready, await driver.InitializeAsync());
                // With ENDTABLE answering the end line, the first job completes normally before
                // the cancel is tried.
                Assert.Equal(PlotResult.Completed, await driver.ExecuteJobComponentAsync((home, origin) => PolarisPlottingCommandProvider.MoveTo(10, 0)));

                // The fake has no answer for the cancel, so the cancel reports false.
                Assert.False(await driver.CancelJobAsync());

                // SpinUntil runs on a pool thread so the test awaits rather than blocks, giving
                // the driver up to two seconds to return to MachineReady after the timeout.
                Assert.True(await Task.Run(() => SpinWait.SpinUntil(() => driver.CurrentState == PolarisDriver.MachineReady, 2000)));
            }
        }

        [Fact]
        public async Task AnUnreachableTableFailsToConnectWithoutReportingItConnected()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped at once, leaving a port nothing listens on, so the
            // connection is refused.
            listener.Stop();

            using (var driver = MakeDriver(port, new QueryControllerSettingsResult(), out _))
            {
                var connected = false;
                driver.TableConnectedEvent += (sender, e) => connected = true;

                Assert.Equal(InitializationResult.ConnectionFailure, await driver.InitializeAsync());
                // The half-second pause lets a late TableConnectedEvent fire before the flag is
                // checked.
                await Task.Delay(500);

                Assert.False(connected);
            }
        }

        /// <summary>
        /// The table controller stand-in (stubs/PlotterController), reached through the plotter's
        /// connection pointed at this machine, as PatternSmith's plot job runs it: the plotter holds
        /// the tool settings the discovery wizard asked for and, once the table is ready, the machine
        /// info the job asks for.
        /// </summary>
        private static ControllerStandIn StartController(bool conveyor, bool sheetFeed, bool kinematix = true)
        {
            var controller = new ControllerStandIn(0, conveyor, sheetFeed, kinematix, log: TextWriter.Null);
            controller.Start();
            return controller;
        }

        private static async Task<(PolarisDriver, QuanerenRectangularPlotter)> ReadyDriver(ControllerStandIn controller, bool kinematix = true)
        {
            var settings = kinematix ? (await QueryControllerSettingsTask.Create(new TcpIPChannelInfo("127.0.0.1", controller.Port))).QueryResult
                                     : new QueryControllerSettingsResult();
            var driver = MakeDriver(controller.Port, settings, out var plotter, kinematix);
            Assert.Equal(InitializationResult.Ready, await driver.InitializeAsync());
            // Machine info is read only after initialization reached Ready, and it is stored on
            // the plotter, where the tests read it.
            plotter.MachineInfo = await driver.QueryMachineInfo();
            return (driver, plotter);
        }

        [Fact]
        public async Task TableJobRunsToCompletedAndReportsItsPattern()
        {
            var pattern = Guid.NewGuid();
            // Starting at Guid.Empty lets the last assertion tell a PatternEnded carrying the new
            // pattern's id apart from no event at all.
            Guid ended = Guid.Empty;

            using (var controller = StartController(conveyor: false, sheetFeed: false))
            {
                var (driver, plotter) = await ReadyDriver(controller);
                using (driver)
                {
                    driver.PatternEnded += (sender, e) => ended = e.Value;
                    Assert.Equal(ControllerStandIn.FirmwareVersion, plotter.MachineInfo.FirmwareVersion);
                    Assert.Equal(120f, plotter.MachineInfo.TableLength);

                    // The pattern's lines as the provider writes them around its elements (the
                    // driver numbers the pattern for the controller).
                    var provider = new CallabexTableControllerCommandProvider(plotter, new Settings(), false);
                    // The job is the provider's pattern start lines, one move to (10, 0) and the
                    // pattern end lines, each built with the plotter's begin/end pattern support.
                    var result = await driver.ExecuteJobComponentAsync((home, origin) =>
                        provider.GetPatternStartInstructions(pattern, "Pattern", plotter.SupportsBeginEndPattern)
                            .Concat(provider.GetMoveToInstructions(10, 0))
                            .Concat(provider.GetPatternEndInstructions(pattern, "Pattern", plotter.SupportsBeginEndPattern)));

                    Assert.Equal(PlotResult.Completed, result);
                    Assert.Equal(pattern, ended);
                }
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task ConveyorJobRunsToCompletedAndASheetFeedClearsTheGantry(bool kinematix)
        {
            // Conveyor and sheet feed are both on; the theory runs the job against both controller
            // dialects.
            using (var controller = StartController(conveyor: true, sheetFeed: true, kinematix: kinematix))
            {
                var (driver, plotter) = await ReadyDriver(controller, kinematix);
                using (driver)
                {
                    var gantryClears = 0;
                    driver.GantryClearEvent += (sender, e) => Interlocked.Increment(ref gantryClears);

                    // Two frames as the plot job writes them: the first parks at the next frame's
                    // start and conveys, the last conveys and ends the table.
                    var result = await driver.ExecuteJobComponentAsync((home, origin) =>
                    {
                        var commands = PolarisPlottingCommandProvider.MoveTo(10, 0).ToList();
                        // Here the next frame's start is Point2d.Zero; the final pass below passes
                        // null instead, as no frame follows it.
                        PolarisDriver.AddConveyorEndPassCommands(commands, PolarisDriver.JobFinalizationMode.ConveyorFrame, 30, Point2d.Zero, 30, Point2d.Zero, new PlotOptions(), plotter);
                        commands.AddRange(PolarisPlottingCommandProvider.MoveTo(10, 0));
                        PolarisDriver.AddConveyorEndPassCommands(commands, PolarisDriver.JobFinalizationMode.ConveyorTable, 30, Point2d.Zero, 30, null, new PlotOptions(), plotter);
                        return commands;
                    }, jobFinalizationMode: PolarisDriver.JobFinalizationMode.ConveyorTable);

                    Assert.Equal(PlotResult.Completed, result);
                    // Two clears are expected, matching the job's two conveyor end passes.
                    Assert.Equal(2, gantryClears);
                }
            }
        }

        /// <summary>A channel that keeps what the label printer monitor sends it.</summary>
        private sealed class RecordingChannel : ActiveChannel
        {
            public readonly List<string> Sent = new List<string>();

            public RecordingChannel() : base(new TcpIPChannelInfo("127.0.0.1", 0))
            {
                // Linking SendBlock to this block stores every string the monitor posts for
                // sending; Connect, Disconnect and FlushIncommingData do nothing, so no socket is
                // opened.
                SendBlock.LinkTo(new ActionBlock<string>(s => { lock (Sent) Sent.Add(s); }));
            }

            public override void Connect(CancellationTokenSource cancelToken, int connectTimeout) { }
            public override void Connect(CancellationTokenSource cancelToken) { }
            public override void Disconnect() { }
            public override void FlushIncommingData() { }
        }

        private sealed class LabelSettings : ILabelPrintingSettings
        {
            public LabelTemplate SelectedLabelTemplate { get; set; } = new LabelTemplate();
            public int LastLabelConveyDelay { get; set; }
        }

        [Fact]
        public void AnUnnumberedCopyIsStillPrintedWithTheLabelEndCommand()
        {
            using (var printer = new RecordingChannel())
            using (var status = new RecordingChannel())
            using (var monitor = new LabelPrinterMonitor(printer, status, new LabelSettings(), message => { }))
            {
                monitor.EnqueueLabels(new[] { new NumberedCopy(new Quaneren.Core.Nesting.Pattern.Copy(new Quaneren.Core.Pattern(), Point2d.Zero)) }, null);

                // The label end line must be sent within two seconds even though the copy has no
                // number.
                Assert.True(SpinWait.SpinUntil(() => { lock (printer.Sent) return printer.Sent.Contains("E\r"); }, 2000));
            }
        }

        [Fact]
        public void AStatusRefreshDuringAStoreSendsNothingBeforeTheStoreIsAcknowledged()
        {
            // There is no status channel and there are no reply handlers, so only the printer
            // channel is used.
            using (var printer = new RecordingChannel())
            using (var monitor = new PrinterMonitor(printer, null, message => { }, new Dictionary<string, Action<Match>>()))
            {
                // The printer answers each status request with an unreadable status.
                Func<Action, bool> answerStatus = request =>
                {
                    int before;
                    // Status requests are counted before the request starts, so the wait below
                    // reacts only to one sent by this request.
                    lock (printer.Sent) before = printer.Sent.Count(s => s == "\x1BS1\r");
                    var run = Task.Run(request);
                    SpinWait.SpinUntil(() => { lock (printer.Sent) return printer.Sent.Count(s => s == "\x1BS1\r") > before; }, 2000);
                    // The unreadable "?" reply is posted only after the new request has gone out;
                    // the request then gets two seconds to finish, and the result says whether it
                    // did.
                    printer.ReceiveBlock.Post("?\r");
                    return run.Wait(2000);
                };
                Assert.True(answerStatus(() => monitor.LoadPrinterInfo()));
                // Queuing the two images begins the store that the refresh below falls within.
                monitor.QueuePrintImage(-2);
                monitor.QueuePrintImage(-3);

                Assert.True(answerStatus(monitor.UpdatePrinterInfo));
                // The pause gives the monitor time to send anything it would; the checked line
                // must still be absent.
                Thread.Sleep(200);
                lock (printer.Sent) Assert.DoesNotContain("\x1BM*p12;3\r", printer.Sent);

                // The OK reply acknowledges the store, after which the held-back line must go out
                // within two seconds.
                printer.ReceiveBlock.Post("OK\r");
                Assert.True(SpinWait.SpinUntil(() => { lock (printer.Sent) return printer.Sent.Contains("\x1BM*p12;3\r"); }, 2000));
            }
        }
    }
}
