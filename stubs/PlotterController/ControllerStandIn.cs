// Stand-in for a device: the table controller of a plotter, which Quaneren.Plotting's Polaris driver
// (and its machine queries) reach over TCP. No table is attached here. The stand-in listens on
// 127.0.0.1 and answers the CRLF lines the driver sends the way the controller does, so that a plot
// job runs from its start to Completed: it reports a ready machine (and, as a Kinematix controller,
// its tool settings), goes online, starts when the operator would press start, reports each pattern
// as it is started and ended and each table, frame, pass and conveyor advance as it ends, in either
// of the driver's dialects. It moves nothing; the job lines are only written to the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace PlotterController
{
    public sealed class ControllerStandIn : IDisposable
    {
        public const string FirmwareVersion = "2.0.6.0";

        /// <summary>
        /// After ONLINE the operator presses start on the table, unless the driver starts the job
        /// itself with $Start first.
        /// </summary>
        private const int OperatorStartDelay = 1000;

        private readonly TcpListener _listener;
        private readonly bool _conveyor;
        private readonly bool _sheetFeed;
        private readonly bool _kinematix;
        private readonly TextWriter _log;

        public ControllerStandIn(int port, bool conveyor, bool sheetFeed, bool kinematix, TextWriter log)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _conveyor = conveyor;
            _sheetFeed = sheetFeed;
            _kinematix = kinematix;
            _log = TextWriter.Synchronized(log ?? TextWriter.Null);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Dispose() => _listener.Stop();

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                var _ = Task.Run(() => new Connection(this, client).Serve());
            }
        }

        /// <summary>
        /// What QUERY_MACHINE_INFO reports: a 120 by 60 table whose whole area is reachable, that
        /// asks not to be checked against a firmware list and that reports each pattern's start and
        /// end (JOB_LABEL).
        /// </summary>
        private IEnumerable<string> MachineInfo()
        {
            yield return "NAME: Plotter controller stand-in";
            yield return "MACHINE: StandIn";
            yield return "FIRMWARE: " + FirmwareVersion;
            yield return "CALLABEX_CONTROLLER: " + YesNo(_kinematix);
            yield return "X-RANGE: 120";
            yield return "Y-RANGE: 60";
            yield return "ACTUAL-X-RANGE: 120";
            yield return "ACTUAL-Y-RANGE: 60";
            yield return "CONVEYOR: " + YesNo(_conveyor);
            yield return "SHEET_FEED: " + YesNo(_sheetFeed);
            yield return "MULTI_THREAD: Yes";
            yield return "AUTO_UPDATE: No";
            yield return "STEERED: 1";
            yield return "MARKING: 1";
            yield return "JOB_LABEL: Yes";
            yield return "END_QUERY_MACHINE_INFO";
        }

        /// <summary>
        /// What a Kinematix controller reports to QUERY_CONTROLLER_SETTINGS: the settings of the
        /// free move and of each head the machine info lists (and of the belt on a conveyor): no
        /// offset, 25 ms up and down, the machine's 45 per second and 160 per second squared, a
        /// turn of one revolution per second, no reduced acceleration for short elements.
        /// </summary>
        private IEnumerable<string> ControllerSettings()
        {
            var tools = _conveyor ? new[] { "FREE", "MARK", "STEERED1", "CONVEYOR" } : new[] { "FREE", "MARK", "STEERED1" };
            foreach (var tool in tools)
                yield return "TOOL_DETAILS_" + tool + ": 0 0 0 25 25 45 160 160 6.283185 50 50 0 0,1 1,1";
            yield return "END_QUERY_CONTROLLER_SETTINGS";
        }

        private static string YesNo(bool value) => value ? "Yes" : "No";

        private sealed class Connection
        {
            private readonly ControllerStandIn _controller;
            private readonly TcpClient _client;
            private StreamWriter _writer;
            private int _online;
            private bool _startSent;

            public Connection(ControllerStandIn controller, TcpClient client)
            {
                _controller = controller;
                _client = client;
            }

            public void Serve()
            {
                using (_client)
                using (var stream = _client.GetStream())
                using (var reader = new StreamReader(stream, Encoding.ASCII))
                {
                    _writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    try
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            line = line.Trim();
                            if (line.Length == 0)
                                continue;
                            _controller._log.WriteLine("> " + line);
                            Answer(line);
                        }
                    }
                    catch (IOException) { }
                    catch (ObjectDisposedException) { }
                }
            }

            private void Send(string line)
            {
                lock (this)
                {
                    _controller._log.WriteLine("< " + line);
                    _writer.WriteLine(line);
                }
            }

            private void Answer(string line)
            {
                // The default dialect writes a command after its numbers ("x y d #endconveyorframe",
                // "d belt_advance", "5 get_float f. NL"), the Kinematix dialect before them
                // ("#endconveyorframe x y d"), and a pattern is named by its GUID after the command
                // or by its number before it: the command is the first word that is not a number.
                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                var numbers = new List<double>();
                var at = -1;
                for (var i = 0; i < words.Length; i++)
                {
                    if (double.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                        numbers.Add(number);
                    else if (at < 0)
                        at = i;
                }
                if (at < 0)
                    return;
                var command = words[at].ToLowerInvariant();
                var argument = words.Length > 1 ? words[at == 0 ? 1 : 0] : null;

                // A convey command's last number is the distance the belt advances: one number, or
                // the park point and then the distance (the park point alone conveys nothing).
                var conveys = numbers.Count % 2 == 1;

                switch (command)
                {
                    case "get_float":
                        Send("0.000");
                        break;
                    case "machine_status":
                        Send("FAULT 0");
                        break;
                    case "#getctrlstate":
                        Send("CTRLSTATE 0");
                        break;
                    case "get_firmware_version":
                        Send("FIRMWARE " + FirmwareVersion);
                        break;
                    case "query_machine_info":
                        foreach (var info in _controller.MachineInfo())
                            Send(info);
                        break;
                    case "query_controller_settings" when _controller._kinematix:
                        foreach (var setting in _controller.ControllerSettings())
                            Send(setting);
                        break;
                    case "$online":
                    case "$ready":
                        GoOnline();
                        break;
                    case "$start":
                        lock (this)
                            _startSent = true;
                        Send("START");
                        break;
                    case "$cancel":
                        Send("CANCEL");
                        break;
                    case "#getxy":
                        Send("XY (0.000, 0.000)");
                        break;
                    case "start_pattern":
                        Send("PATTERN_STARTED: " + argument);
                        break;
                    case "end_pattern":
                        Send("PATTERN_ENDED: " + argument);
                        break;
                    case "#endpass":
                        Send("ENDPASS");
                        break;
                    case "#endframe":
                        Send("ENDFRAME");
                        break;
                    case "#endtable":
                        Send("ENDTABLE");
                        break;
                    case "#endconveyorframe":
                    case "belt_advance":
                        if (conveys)
                            Convey();
                        Send("ENDCONVEYORFRAME");
                        break;
                    case "convey_advance":
                        // The table then ends with its own #endtable.
                        if (conveys)
                            Convey();
                        break;
                    case "#endconveyortable":
                        if (conveys)
                            Convey();
                        Send("ENDTABLE");
                        break;
                }
            }

            /// <summary>
            /// The belt advances; with a sheet feed the controller reports when the gantry is clear
            /// of the new material (without one the driver takes the frame's end for it).
            /// </summary>
            private void Convey()
            {
                Send("BEGINCONVEY");
                if (_controller._sheetFeed)
                    Send("GANTRYCLEAR");
            }

            private void GoOnline()
            {
                int online;
                lock (this)
                {
                    online = ++_online;
                    _startSent = false;
                }

                Send("ONLINE");
                Task.Delay(OperatorStartDelay).ContinueWith(t =>
                {
                    lock (this)
                    {
                        if (online != _online || _startSent)
                            return;
                        _startSent = true;
                    }

                    try { Send("START"); }
                    catch (Exception) { }
                });
            }
        }
    }
}
