/*
 * Drives a printer over a channel by keeping one command state and a FIFO of (state, command)
 * pairs. Public entry points queue escape or STX/ETX framed commands. When the state is
 * IgnoreAllMessages, the head of the queue is popped, its state is set and its text is sent.
 * Replies are matched against the current state: an ACK, an "OK<CR>", a specific framed reply, or
 * PrintDone from the status channel. A match calls CommandStateFinished, which sends the next
 * command. Query methods instead set a parse state directly, send escape codes and block until the
 * reply handler changes the state, with Monitor pulses on _stateLock waking the blocked callers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static Quaneren.Core.Extensions;
using Quaneren.Core.Imaging;
using Quaneren.Core.Logging;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Printing;
using Quaneren.Plotting.Channels;

namespace Quaneren.Plotting.Drivers
{
    /// <summary>
    /// Extends ChannelMonitor, which passes each received message to ProcessIncomingMessage; the
    /// base constructor gets the printer channel, the pattern map, the options and false.
    /// </summary>
    public class PrinterMonitor : ChannelMonitor
    {
        #region Fields
        /// <summary>
        /// IgnoreAllMessages means idle: replies are only logged and the next queued command may be
        /// sent. Parse* states send the whole raw reply to a query parser; the others wait for one
        /// particular reply in ProcessPrintChannel.
        /// </summary>
        private enum CommandState
        {
            IgnoreAllMessages,
            ParseStatus1Cmd,
            ParseGetParamsCmd,
            ParseFirmwareFeaturesCmd,
            ParseFirmwareVersionCmd,
            StoreImage,
            StoreImageAndPause,
            QueImage,
            QueGlyphImage,
            PrintImage,
            PrintGlyph,
            ClearPrinthead,
            JobCancelled
        };

        //***********************************
        private bool _jobCancelled = false;
        /// <summary>
        /// Commands are written to this channel and replies read from it; it is flushed on cancel
        /// and on the print-complete reply.
        /// </summary>
        private readonly ActiveChannel _printerChannel;
        /// <summary>
        /// Receives text commands such as printer_on and printer_cancel; when it is null or
        /// disposed, a selected image finishes as soon as the printer acknowledges it instead of
        /// waiting for a print.
        /// </summary>
        public ActiveChannel StatusChannel;

        //***********************************
        private CommandState _printState;
        /// <summary>
        /// Null until LoadPrinterInfo runs; while null, each query parser only advances the queue
        /// and UpdatePrinterInfo does nothing.
        /// </summary>
        private PrinterInfo _printerInfo = null;
        private LogToFileDelegate _logToFileDelegate = null;
        /// <summary>
        /// Glyph number last selected with a TZ command, or -1 after a non-glyph image is selected,
        /// so repeating the same glyph can skip the clear and select.
        /// </summary>
        private int _queuedGlyphImageNumber = -1;
        /// <summary>
        /// Set while PrequeuePrinterImages runs in the background and reset to null when that task
        /// ends; cancelling it stops further images from being stored.
        /// </summary>
        public CancellationTokenSource PrequeueCancelToken;

        //*********************************

        private readonly List<Tuple<CommandState, string>> _printQue = new List<Tuple<CommandState, string>>();
        /// <summary>
        /// Guards _printState and _printQue and is the monitor that state changes pulse; Monitor
        /// locks are reentrant, so methods holding it may call others that take it again.
        /// </summary>
        private readonly object _stateLock = new object();

        /// <summary>
        /// LogToFile invokes this delegate directly, so it needs to be non-null before any message
        /// is sent or received.
        /// </summary>
        public LogToFileDelegate LogDelegate
        {
            get {return _logToFileDelegate; }
            set { _logToFileDelegate = value;}
        }
        #endregion Fields


        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="printerChannel">The channel to monitor</param>
        /// <param name="statusChannel"></param>
        /// <param name="logDelegate"></param>
        /// <param name="patternResponseMap">
        /// A dictionary of regex patterns and their respective
        /// response lambdas.
        /// </param>
        /// <param name="patternOptions">Pattern matching options</param>
        public PrinterMonitor(ActiveChannel printerChannel, ActiveChannel statusChannel,
            LogToFileDelegate logDelegate, Dictionary<string, Action<Match>> patternResponseMap, 
            RegexOptions patternOptions = RegexOptions.IgnoreCase)
            : base(printerChannel, patternResponseMap, patternOptions, false)
        {
            // Cache the channel name
            LogTag = String.Format(CultureInfo.InvariantCulture, "[{0} Printer] ", printerChannel.ChannelInfo);
            _printerChannel = printerChannel;
            StatusChannel = statusChannel;

            _logToFileDelegate = logDelegate;
        }

        /// <summary>
        /// Result of the last LoadPrinterInfo, later updated in place by status queries; null
        /// before the first load, which makes PrequeuePrinterImages do nothing.
        /// </summary>
        public PrinterInfo PrinterInfo => _printerInfo;

        #endregion

        #region Protected methods
        /// <summary>
        /// Overriden to send the cancel command to the printer.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Skipped once the job was cancelled, because JobCancelled has already sent
            // printer_cancel, and skipped when already disposed; the cancel goes out before base
            // disposal runs.
            if (!IsDisposed && !_jobCancelled)
            {
                SendPrinterCancel();
            }

            base.Dispose(disposing);
        }
        #endregion Protected methods

        #region Private methods
        /// <summary>
        /// Formats with the invariant culture, so numbers in log lines don't depend on the
        /// machine's locale.
        /// </summary>
        private void LogToFile(string format, params object[] args)
        {
            _logToFileDelegate( String.Format(CultureInfo.InvariantCulture, format, args));
        }

        #endregion Private methods

        #region Public Methods

        public void InitializeJob(IPlottingCommandSettings source)
        {
            // Sent directly rather than queued, with suffix "2" when ShouldStartWithNozzleA is
            // true and "3" otherwise; the purge and twelve glyph stores are then queued and go out
            // one by one as each "OK<CR>" arrives.
            SendEscCode("M*p12;" + (PrinterNozzleManager.ShouldStartWithNozzleA(source.SelectedPrinterNozzleRow) ? "2" : "3"));
            SendInitialClearCmd();
            StorePurgeImage();
            StoreGlyphImage();
        }

        /// <summary>
        /// Logs the outgoing text split into readable pieces by MessageToAscii, then writes it
        /// unframed; any exception from logging or sending is swallowed and the caller is not told.
        /// </summary>
        private void SendToPrinter(string command)
        {
            try
            {
                foreach( var str in MessageToAscii(command) )
                    LogToFile("Printer Tx: {0}", str);

                if (!_printerChannel.IsDisposed)
                    _printerChannel.Send(command);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends a plain text command to the status channel only when one is present and not
        /// disposed; errors are swallowed as in SendToPrinter.
        /// </summary>
        private void SendToStatus(string command)
        {
            try
            {
                if (StatusChannel == null)
                    return;

                if( StatusChannel?.IsDisposed == false)
                {
                    string msg = String.Format(CultureInfo.InvariantCulture, "Sending '{0}' to status channel", command);
                    Logger.LogDebugMessage(LogTag, msg);
                    LogToFile( msg );
                }
                
                if(StatusChannel?.IsDisposed == false)
                    StatusChannel.Send(command);
            }
            catch
            {
            }
        }

        private void SendPrinterCancel()
        {
            SendToStatus("printer_cancel");
        }

        /// <summary>
        /// Marks the job cancelled so QueuePrintImage and QueueImageData ignore later requests,
        /// drops unread input and every queued command, goes idle and tells the status channel. K1
        /// and C are then queued under JobCancelled; because the queue is empty and idle,
        /// QueueCommand sends them at once and sets that state, so WaitForState returns without
        /// blocking. None of the reply handlers moves out of JobCancelled, so nothing queued
        /// afterwards is dispatched.
        /// </summary>
        public void JobCancelled()
        {
            _jobCancelled = true;
            LogToFile("Printer Job Cancelled");
            _printerChannel.FlushIncommingData();
            ClearCommandQue();
            PrintState = CommandState.IgnoreAllMessages;

            SendPrinterCancel();

            var buf = new StringBuilder();
            buf.Append(BuildEscCode("K1"));
            buf.Append(BuildEscCode("C"));
            QueueCommand(buf.ToString(), CommandState.JobCancelled);
            WaitForState(CommandState.JobCancelled);
        }

        /// <summary>
        /// Frames text as STX, text, ETX; "CLR" becomes \x02CLR\x03, which MessageToAscii logs as
        /// &lt;STX&gt;CLR&lt;ETX&gt;.
        /// </summary>
        private static string BuildStxEtxCmd(string command)
        {
            return String.Format(CultureInfo.InvariantCulture, "\x02" + "{0}" + "\x03", command);
        }

        /// <summary>
        /// Same framing with a carriage return before ETX, used for the TZ select commands.
        /// </summary>
        private static string BuildStxCrEtxCmd(string command)
        {
            return String.Format(CultureInfo.InvariantCulture, "\x02" + "{0}" + "\r" + "\x03", command);
        }

        /// <summary>
        /// Escape commands are ESC, text, CR; "K1" becomes \x1BK1\r, logged as
        /// &lt;ESC&gt;K1&lt;CR&gt;.
        /// </summary>
        private static string BuildEscCode(string command)
        {
            return String.Format(CultureInfo.InvariantCulture, "\x1B" + "{0}" + "\r", command);
        }

        /// <summary>
        /// Every assignment writes a file log line and pulses all waiters, even when the value is
        /// unchanged; only the debug log line depends on the value changing.
        /// </summary>
        private CommandState PrintState
        {
            get { lock (_stateLock) return _printState; }
            set { lock (_stateLock)
            {
                if (_printState != value)
                    Logger.LogDebugMessage(LogTag, "Transitioning from {0} to {1}", _printState, value);

                    LogToFile("Print Transitioning from {0} to {1}", _printState, value);

                    _printState = value;

                    Monitor.PulseAll(_stateLock);
                }
            }
        }

        /// <summary>
        /// Blocks until some thread sets exactly this state.
        /// </summary>
        private void WaitForState(CommandState parseState)
        {
            lock (_stateLock)
            {
                while (_printState != parseState)
                {
                    Monitor.Wait(_stateLock);
                }
            }
        }

        /// <summary>
        /// Blocks while the state still equals the given one, that is until a reply parser or
        /// another caller moves it on; callers set the state before sending the query so the reply
        /// is routed to the matching parser.
        /// </summary>
        private void WaitForParse(CommandState parseState)
        {
            lock (_stateLock)
            {
                while (_printState == parseState)
                {
                    Monitor.Wait(_stateLock);
                }
            }
        }

        /// <summary>
        /// Starts dispatch only when idle; when a command is in flight, the reply handler for it
        /// calls CommandStateFinished, and that call picks up the queue.
        /// </summary>
        private void SendQuedCommand()
        {
            lock (_stateLock)
            {
                if (PrintState == CommandState.IgnoreAllMessages)
                {
                    CommandStateFinished();
                }
            }
        }

        /// <summary>
        /// Pops the head entry, makes its state current and sends its text, the state being set
        /// before the send so a reply is matched against the new state. An entry whose state is
        /// IgnoreAllMessages needs no reply, so the loop goes on to the next one. It stops at the
        /// first entry with another state, or when the queue is empty, in which case the monitor
        /// becomes idle.
        /// </summary>
        private void CommandStateFinished()
        {
            do
            {
                lock (_stateLock)
                {
                    if (!_printQue.Any())
                    {
                        if (_printState != CommandState.IgnoreAllMessages)
                            PrintState = CommandState.IgnoreAllMessages;
                        break;
                    }
                    var queResult = _printQue[0];
                    _printQue.RemoveAt(0);
                    PrintState = queResult.Item1;

                    if (!string.IsNullOrEmpty(queResult.Item2))
                    {
                        SendToPrinter(queResult.Item2);
                    }
                }
            } while (PrintState == CommandState.IgnoreAllMessages);
        }

        private void ClearCommandQue()
        {
            lock (_stateLock)
            {
                _printQue.Clear();
            }
        }

        /// <summary>
        /// atStart puts the entry ahead of everything else, as used to clear the printhead right
        /// after a print; dispatch is tried at once, so on an idle monitor the command is sent
        /// during this call.
        /// </summary>
        private void QueueCommand(string command, CommandState parseState, bool atStart = false)
        {
            var queEntry = new Tuple<CommandState, string>(parseState, command);
            lock (_stateLock)
            {
                if (atStart)
                {
                    _printQue.Insert(0, queEntry);
                }
                else
                {
                    _printQue.Add(queEntry);
                }
            }

            SendQuedCommand();
        }
        
        /// <summary>
        /// Sends immediately, bypassing the queue and leaving the state unchanged.
        /// </summary>
        private void SendEscCode(string escCommand)
        {
            SendToPrinter(BuildEscCode(escCommand));
        }

        private void QueueStxEtxCmd(string command, CommandState currentParse, bool atStart = false)
        {
            QueueCommand(BuildStxEtxCmd(command), currentParse, atStart);
        }

        private void QueueStxCrEtxCmd(string command, CommandState currentParse, bool atStart = false)
        {
            QueueCommand(BuildStxCrEtxCmd(command), currentParse, atStart);
        }

        private string BuildClearPrintheadCmd()
        {
            return BuildStxEtxCmd("CLR");
        }

        /// <summary>
        /// CLR waits in ClearPrinthead until the printer answers &lt;ACK&gt;.
        /// </summary>
        private void QueueClearPrintheadCmd(bool atStart = false)
        {
            QueueStxEtxCmd("CLR", CommandState.ClearPrinthead, atStart);
        }

        /// <summary>
        /// Sent directly rather than queued; JobCancelled queues the same pair.
        /// </summary>
        private void SendInitialClearCmd()
        {
            SendEscCode("K1");
            SendEscCode("C");
        }

        /// <summary>
        /// The state is set before the send so the reply goes to the matching handler; returns once
        /// that handler changes the state.
        /// </summary>
        private void SendEscAndWait(string escCommand, CommandState currentParse)
        {
            PrintState = currentParse;
            SendEscCode(escCommand);
            WaitForParse(currentParse);
        }
        #endregion Public Methods
        /// <summary>
        /// Processes any incoming message from the printer channel
        /// </summary>
        /// <param name="message">The message to process</param>
        protected override void ProcessIncomingMessage(string message)
        {
            // Query states get the raw reply because those parsers split it on CR themselves.
            // Every other state goes through ProcessPrintChannel, and dispatch is then retried so
            // commands queued while idle go out.
            switch(PrintState)
            {
                case CommandState.ParseStatus1Cmd:
                    ProcessStatus1Cmd(message);
                    break;
                case CommandState.ParseFirmwareFeaturesCmd:
                    ProcessFirmwareFeaturesCmd(message);
                    break;
                case CommandState.ParseFirmwareVersionCmd:
                    ProcessFirmwareVersionCmd(message);
                    break;
                case CommandState.ParseGetParamsCmd:
                    ProcessGetParamsCmd(message);
                    break;

                default:
                    ProcessPrintChannel(message);
                    SendQuedCommand();
                    break;
            }
        }

        /// <summary>
        /// Adds the trimmed buffer as one piece unless it is empty or whitespace, and always
        /// empties the buffer.
        /// </summary>
        private void BreakMessage(List<string> cmds, StringBuilder msg)
        {
            string converted = msg.ToString().Trim();
            if (!String.IsNullOrEmpty(converted))
            {
                cmds.Add(converted);
            }
            msg.Clear();
        }

        private void BreakMessage(string cmdTxt, List<string> cmds, StringBuilder msg)
        {
            msg.Append(cmdTxt);
            BreakMessage(cmds, msg);
        }

        /// <summary>
        /// Ends any pending text as its own piece first, so an ACK or NAK always stands alone: "OK"
        /// followed by ACK gives "OK" and "&lt;ACK&gt;".
        /// </summary>
        private void SeparateMessage(string cmdTxt, List<string> cmds, StringBuilder msg)
        {
            if (msg.Length != 0)
            {
                BreakMessage(cmds, msg);
            }
            BreakMessage(cmdTxt, cmds, msg);
        }

        /// <summary>
        /// Splits raw channel text into pieces and names each control character: codes 0–31 become
        /// "&lt;NAME&gt;" from AsciiEscStrs, and other characters stay as they are. ETX, EOT and CR
        /// close the current piece including their own tag, so STX, "1E1", ETX, "OK", CR yields
        /// "&lt;STX&gt;1E1&lt;ETX&gt;" and "OK&lt;CR&gt;". Pieces are trimmed and empty ones are
        /// dropped.
        /// </summary>
        private List<string> MessageToAscii( string message )
        {
            var cmds = new List<string>();
            var msg = new StringBuilder(message.Length + 30);

            foreach (char c in message)
            {
                int asciiValue = c;
                if( asciiValue >= AsciiEscStrs.Length )
                {
                    msg.Append( c );
                    continue;
                }

                var cmdTxt = String.Format("<{0}>", AsciiEscStrs[asciiValue]);

                switch (asciiValue)
                {
                    case Ascii.ETX:
                    case Ascii.EOT:
                    case Ascii.CR:
                        BreakMessage(cmdTxt, cmds, msg);
                        continue;
                    case Ascii.ACK:
                    case Ascii.NAK:
                        SeparateMessage(cmdTxt, cmds, msg);
                        continue;
                }

                msg.Append( cmdTxt );
            }

            BreakMessage(cmds, msg);

            return cmds;
        }

        /// <summary>
        /// Indexed by character code 0–31; its length is the bound MessageToAscii uses to decide
        /// which characters get a tag.
        /// </summary>
        private static readonly string[] AsciiEscStrs = new[] { "NUL", "SOH", "STX", "ETX", "EOT", "ENQ", "ACK", "BEL", "BS",
                                                               "TAB", "LF", "VT", "FF", "CR", "SO", "SI", "DLE", "DC1", 
                                                               "DC2", "DC3", "DC4", "NAK", "SYN", "ETB", "CAN", "EM", 
                                                               "SUB", "ESC", "FS", "GS", "RS", "US" };

        /// <summary>
        /// Handles replies for the queue-driven states one piece at a time, reading the state
        /// afresh for each piece because an earlier piece may have advanced it. Pieces are logged
        /// in every state but ignored while idle.
        /// </summary>
        private void ProcessPrintChannel(string message)
        {
            foreach ( string cmd in MessageToAscii(message) )
            {
                CommandState state = PrintState;

                Logger.LogDebugMessage(LogTag, "Printer Message: '{0}'", cmd);
                LogToFile("Printer Rx: {0}", cmd);

                if (state == CommandState.IgnoreAllMessages)
                {
                    continue;
                }

                // ACK completes a printhead clear after a 100 ms pause. For a selected image, ACK
                // finishes at once when there is no usable status channel. Otherwise it switches
                // to PrintImage or PrintGlyph and sends printer_on, leaving completion to the
                // print-done reply or to PrintDone.
                if( cmd.Equals("<ACK>"))
                {
                    if (state == CommandState.ClearPrinthead)
                    {
                        Thread.Sleep(100);
                        CommandStateFinished();
                        continue;
                    }
                    if (state == CommandState.QueImage
                     || state == CommandState.QueGlyphImage)
                    {
                        if (StatusChannel == null || StatusChannel.IsDisposed)
                            CommandStateFinished();
                        else
                        {
                            Thread.Sleep(100);
                            PrintState = state == CommandState.QueGlyphImage ? CommandState.PrintGlyph : CommandState.PrintImage;
                            SendToStatus("printer_on");
                        }
                        continue;
                    }
                }

                if( state == CommandState.PrintImage
                 || state == CommandState.PrintGlyph )
                {
                    // This exact reply in a print state ends the print: a clear goes to the front
                    // of the queue, leftover input is flushed, and the rest of this message is
                    // dropped by returning.
                    if( cmd.Equals( "<STX>1E1<ETX>" ) )
                    {
                        lock (_stateLock)
                        {
                            //Clear print first, so it is ready to re-print if needed
                            QueueClearPrintheadCmd(true);
                            _printerChannel.FlushIncommingData();
                            CommandStateFinished();
                            return;
                        }
                    }
                }

                // A store completes on "OK<CR>" in any letter case; StoreImageAndPause waits 200
                // ms before dispatching the clear and select that QueueImage queued behind it.
                if (state == CommandState.StoreImage
                 || state == CommandState.StoreImageAndPause)
                {
                    if( cmd.Equals( "OK<CR>", StringComparison.OrdinalIgnoreCase ) )
                    {
                        Logger.LogDebugMessage(LogTag, "Image stored");
                        if (state == CommandState.StoreImageAndPause)
                        {
                            Thread.Sleep(200);
                        }
                        CommandStateFinished();
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Called when the status channel reports completion. PrintImage queues a clear at the
        /// front before moving on, and PrintGlyph moves on without queuing one. In any other state
        /// nothing happens.
        /// </summary>
        public void PrintDone()
        {
            LogToFile("Received 'PRINT_DONE' on status channel");

            if (PrintState == CommandState.PrintImage)
            {
                //Clear print first, so it is ready to re-print if needed
                QueueClearPrintheadCmd(true);
                CommandStateFinished();
            }
            else if (PrintState == CommandState.PrintGlyph)
            {
                CommandStateFinished();
            }

        }
        
        /// <summary>
        /// Parses the S1 reply, and only the first line with at least 32 characters and 16 or more
        /// colon-separated fields counts. Field 7 equal to "1" means out of ink; otherwise field 0
        /// gives low ("1") or OK. Field 2 is the ink level. A field 4 other than "0" or a parse
        /// failure marks the printer unhealthy, as does a reply with no such line.
        /// </summary>
        private void ProcessStatus1Cmd(string message)
        {
            LogToFile("Printer Rx: {0}", message.Replace("\r", "<CR>"));

            if( _printerInfo == null )
            {
                CommandStateFinished();
                return;
            }

            bool printerHealthy = false;
            var lines = message.Split('\r');
            foreach (string aline in lines)
            {
                if (aline.Length >= 32)
                {
                    var tokens = aline.Split(':');
                    if (tokens.Length >= 16)
                    {
                        try
                        {
                            printerHealthy = true;
                            string inkStatus = tokens[0];
                            if(tokens[7] == "1")
                                _printerInfo.InkStatus = InkStatusType.OutOfInk;
                            else if( inkStatus == "1" )
                                _printerInfo.InkStatus = InkStatusType.InkLevelLow;
                            else if (inkStatus == "2")
                                _printerInfo.InkStatus = InkStatusType.InkOk;
                            else
                                _printerInfo.InkStatus = InkStatusType.InkOk;

                            _printerInfo.InkLevel = int.Parse(tokens[2], NumberStyles.Integer, CultureInfo.InvariantCulture);
                            if (tokens[4] != "0")
                            {
                                printerHealthy = false;
                            }
                        }
                        catch
                        {
                            printerHealthy = false;
                        }
                        break;
                    }
                }
            }
            _printerInfo.PrinterHealthy = printerHealthy;

            // Only the query ends here: its caller restores the state it found, so no queued
            // command goes out before the one in progress is answered.
            PrintState = CommandState.IgnoreAllMessages;
        }
        
        /// <summary>
        /// Checks only the shape of the reply: healthy when some line is at least 38 characters
        /// long, has three or more colon-separated fields and a first field of 23 or more
        /// characters; nothing from the content is stored.
        /// </summary>
        private void ProcessFirmwareFeaturesCmd(string message)
        {
            LogToFile("Printer Rx: {0}", message.Replace("\r", "<CR>"));

            if( _printerInfo == null )
            {
                CommandStateFinished();
                return;
            }

            bool printerHealthy = false;
            var lines = message.Split('\r');

            // Typical PC response
            // 2A  QUE IMG MEMORY (IN FILES)  : 02 01000 ORGATE_    
            // 3D  MIN SPE REMOTE  ORIEN         02 0
            // 2C  TEXT MEMORY         : 00 00512
            // 5E  SIZE X: 600 SIZEY: 128 ALTBYT: 000 INKS: YELLOW  YES CYAN    YES LCYAN   YES MAGEN YES LMAGEN NO  BLACK YES LBLACK NO  RED NO  

            foreach (string aline in lines)
            {
                if (aline.Length < 38) continue;
                var tokens = aline.Split(':');
                if (tokens.Length < 3) continue;
                if (tokens[0].Length < 23) continue;

                printerHealthy = true;
                break;
            }
            _printerInfo.PrinterHealthy = printerHealthy;


            CommandStateFinished();
        }

        /// <summary>
        /// Takes the last space-separated word of the first line that is at least 27 characters
        /// long, has two or more words and ends in a word of five or more characters. Health
        /// follows PrinterVersion.TryParse, and the parsed value is stored either way.
        /// </summary>
        private void ProcessFirmwareVersionCmd(string message)
        {
            LogToFile("Printer Rx: {0}", message.Replace("\r", "<CR>"));

            if( _printerInfo == null )
            {
                CommandStateFinished();
                return;
            }

            bool printerHealthy = false;
            var lines = message.Split('\r');
            foreach (string aline in lines)
            {
                if (aline.Length < 27) continue;
                var tokens = aline.Split(' ');
                if( tokens.Length < 2) continue;
                var version = tokens.Last();
                if (version.Length < 5) continue;

                PrinterVersion pv;
                printerHealthy = PrinterVersion.TryParse(version, out pv);
                _printerInfo.Version = pv;

                // Done
                break;
            }
            _printerInfo.PrinterHealthy = printerHealthy;

            CommandStateFinished();
        }
        
        /// <summary>
        /// Reads the tenth semicolon-separated field of the first line with at least 40 characters
        /// and ten fields as the DPI, provided that field has four or more characters; a
        /// non-numeric value makes the printer unhealthy.
        /// </summary>
        private void ProcessGetParamsCmd(string message)
        {
            LogToFile("Printer Rx: {0}", message.Replace("\r", "<CR>"));

            if( _printerInfo == null )
            {
                CommandStateFinished();
                return;
            }

            bool printerHealthy = false;
            var lines = message.Split('\r');

            foreach (string aline in lines)
            {
                if (aline.Length < 40) continue;
                var tokens = aline.Split(';');
                if (tokens.Length < 10) continue;
                var dpi = tokens[9];
                if (dpi.Length < 4) continue;

                try
                {
                    printerHealthy = true;
                    _printerInfo.DPI = int.Parse(dpi, NumberStyles.Integer, CultureInfo.InvariantCulture);
                }
                catch
                {
                    printerHealthy = false;
                }
                break;
            }
            _printerInfo.PrinterHealthy = printerHealthy;

            CommandStateFinished();
        }

        /// <summary>
        /// Builds a fresh PrinterInfo by running up to four queries in order: S1 status, MG*, MGPC
        /// and SV. Each later query runs only when the previous one left the printer healthy, and
        /// the flag is cleared before it so only that query's parser can set it again.
        /// PrinterHealthy therefore ends true only if every query passed, and the state found on
        /// entry is restored afterwards.
        /// </summary>
        public PrinterInfo LoadPrinterInfo()
        {
            var origState = PrintState;
            _printerInfo = new PrinterInfo();

            //Get status of printer1
            PrintState = CommandState.ParseStatus1Cmd;
            Logger.LogDebugMessage(LogTag, "Requesting Printer status");

            SendEscCode("K1");
            SendEscCode("S1");

            WaitForParse(CommandState.ParseStatus1Cmd);

            //If printer OK, save new info
            if( _printerInfo.PrinterHealthy )
            {
                _printerInfo.PrinterHealthy = false;
                SendEscAndWait("MG*", CommandState.ParseGetParamsCmd);
            }

            if (_printerInfo.PrinterHealthy)
            {
                _printerInfo.PrinterHealthy = false;
                SendEscAndWait("MGPC", CommandState.ParseFirmwareFeaturesCmd);
            }

            if (_printerInfo.PrinterHealthy)
            {
                _printerInfo.PrinterHealthy = false;
                SendEscAndWait("SV", CommandState.ParseFirmwareVersionCmd);
            }

            PrintState = origState;

            return _printerInfo;
        }

        /// <summary>
        /// Refreshes only the S1 fields of an existing PrinterInfo and keeps DPI and version as
        /// loaded. The flag is cleared first, so a missing or malformed reply leaves the printer
        /// marked unhealthy. Does nothing before LoadPrinterInfo.
        /// </summary>
        public void UpdatePrinterInfo()
        {
            if (_printerInfo != null)
            {
                CommandState origState = PrintState;

                PrintState = CommandState.ParseStatus1Cmd;
                _printerInfo.PrinterHealthy = false;
                Logger.LogDebugMessage(LogTag, "Requesting Printer S1 status");

                SendEscCode("K1");
                SendEscCode("S1");

                WaitForParse(CommandState.ParseStatus1Cmd);

                PrintState = origState;
                // Commands queued while idle during the refresh go out now.
                SendQuedCommand();
            }
        }
        
        #region Printer state

        /// <summary>
        /// Data images are named CALLABEX&lt;n&gt;.00I, so 5 gives CALLABEX5.00I; the same name is
        /// used both to store and to select them.
        /// </summary>
        private static string GetPrintImageName(int number)
        {
            return "CALLABEX" + number.ToString(CultureInfo.InvariantCulture) + ".00I";
        }

        /// <summary>
        /// GLYPH0.00I to GLYPH11.00I are the files written by StoreGlyphImage.
        /// </summary>
        private static string GetGlyphImageName(int number)
        {
            return "GLYPH" + number.ToString(CultureInfo.InvariantCulture) + ".00I";
        }

        /// <summary>
        /// Forgets any selected glyph, then queues a clear followed by a TZ select ending in ";10",
        /// which waits for ACK in QueImage.
        /// </summary>
        private void InternalQueuePrintImage( int imageNumber )
        {
            _queuedGlyphImageNumber = -1;
            QueueClearPrintheadCmd();
            QueueStxCrEtxCmd( "TZ" + GetPrintImageName(imageNumber) + ";10", CommandState.QueImage);
        }

        /// <summary>
        /// Glyph numbers go to QueueGlyphPrintImage, and -4 prints the purge image. -2 and -3 queue
        /// the nozzle escape with suffix 2 or 3 under StoreImage, so the queue waits for
        /// "OK&lt;CR&gt;" before continuing. Any other number prints CALLABEX&lt;n&gt;.00I. Ignored
        /// after a cancel.
        /// </summary>
        public void QueuePrintImage( int imageNumber )
        {
            if (_jobCancelled) return;

            if (PrinterNozzleManager.IsGlyphImageNumber(imageNumber))
            {
                QueueGlyphPrintImage(imageNumber);
                return;
            }

            switch (imageNumber)
            {
                case -4:
                    QueuePurgeImage();
                    return;
                case -2:
                    var bufNozA = new StringBuilder();
                    bufNozA.Append(BuildEscCode("M*p12;2"));
                    QueueCommand(bufNozA.ToString(), CommandState.StoreImage);
                    return;
                case -3:
                    var bufNozB = new StringBuilder();
                    bufNozB.Append(BuildEscCode("M*p12;3"));
                    QueueCommand(bufNozB.ToString(), CommandState.StoreImage);
                    return;
            }

            LogToFile("Received '{0} {1}' on status channel", imageNumber, "print_qued".ToUpperInvariant());
            InternalQueuePrintImage(imageNumber);
        }

        /// <summary>
        /// Writes PURGE.00I as an EW escape, a content escape and an EX escape sent together as one
        /// queued command that completes on "OK&lt;CR&gt;".
        /// </summary>
        private void StorePurgeImage()
        {
            var buf = new StringBuilder();
            buf.Append(BuildEscCode("EW----;PURGE.00I"));
            buf.Append(BuildEscCode("P1+0-000000000;Arial_0_0_0;STR$LGO>text>1:1\x01EG----;;8;1;1;8;00"));
            buf.Append(BuildEscCode("EX----;"));
            QueueCommand(buf.ToString(), CommandState.StoreImage);
        }

        private void QueuePurgeImage()
        {
            _queuedGlyphImageNumber = -1;
            QueueClearPrintheadCmd();
            QueueStxCrEtxCmd("TZPURGE.00I;10", CommandState.QueImage);
        }

        /// <summary>
        /// Builds one column list shared by all twelve glyph images. After the header
        /// "00450;150;24;3;" ({0:D5} pads 450) come 150 comma-separated entries, where runs of ten
        /// "FJ" alternate with runs of six empty entries. Each image i gets that data with a
        /// position of i*24 padded to four digits (i=3 gives 0072) and is queued to store as
        /// GLYPH&lt;i&gt;.00I.
        /// </summary>
        private void StoreGlyphImage()
        {
            var bufImageData = new StringBuilder();
            bufImageData.Append(string.Format("{0:D5};{1};{2};{3};",
                450, 150, 24, 3));
            int count = 0;
            int lineOff = 0;
            bool on = true;
            for (int i = 0; i < 150; ++i)
            {
                if (on)
                {
                    bufImageData.Append("FJ");
                    count++;
                    if (count == 10)
                    {
                        count = 0;
                        on = false;
                    }
                }
                else
                {
                    lineOff++;
                    if (lineOff == 6)
                    {
                        lineOff = 0;
                        on = true;
                    }
                }
                // No comma follows the last of the 150 entries.
                if (i < 149)
                {
                    bufImageData.Append(',');
                }
            }

            string imageData = bufImageData.ToString();

            for (int i = 0; i < 12; ++i)
            {
                int height = i * 24;

                var buf = new StringBuilder();
                buf.Append(BuildEscCode("EW----;" + GetGlyphImageName(i)));
                buf.Append(BuildEscCode(String.Format("P1+0-00000{0:D4};{1}_0_0_0;STR$LGO>text>1:1\x01EG----;;{2}",
                        height, "Arial", imageData)));
                buf.Append(BuildEscCode("EX----;"));
                QueueCommand(buf.ToString(), CommandState.StoreImage);
            }
        }

        /// <summary>
        /// Maps a glyph number to a file by queIndex = -5 - imageNumber, so -7 gives GLYPH2.00I.
        /// When that glyph is already selected, the clear and select are skipped and printing
        /// starts at once, or with no status channel the queue just moves on. Otherwise a clear and
        /// a ";13" select are queued in QueGlyphImage.
        /// </summary>
        private void QueueGlyphPrintImage(int imageNumber)
        {
            int queIndex = -5 - imageNumber;

            if (_queuedGlyphImageNumber == queIndex)
            {
                if (StatusChannel == null || StatusChannel.IsDisposed)
                    CommandStateFinished();
                else
                {
                    PrintState = CommandState.PrintGlyph;
                    SendToStatus("printer_on");
                }
                return;
            }

            _queuedGlyphImageNumber = queIndex;
            QueueClearPrintheadCmd();
            QueueStxCrEtxCmd("TZ" + GetGlyphImageName(queIndex) + ";13", CommandState.QueGlyphImage);
        }

        #endregion Printer state

        /// <summary>
        /// Stores the data under CALLABEX&lt;n&gt;.00I as one EW, content, EX command. With
        /// printImage, the store uses StoreImageAndPause and the clear and select are queued right
        /// behind it.
        /// </summary>
        private void QueueImage(int imageNumber, string imageCommand, bool printImage)
        {
            var buf = new StringBuilder();
            buf.Append(BuildEscCode("EW----;" + GetPrintImageName( imageNumber )));
            buf.Append(BuildEscCode(imageCommand));
            buf.Append(BuildEscCode("EX----;"));
            QueueCommand(buf.ToString(), printImage ? CommandState.StoreImageAndPause : CommandState.StoreImage);
            if (printImage)
            {
                InternalQueuePrintImage(imageNumber);
            }
        }

        /// <summary>
        /// Looks up the image codes stored under key and builds the content escape from the entry
        /// at index. The byte count is padded to five digits (450 gives 00450), followed by width,
        /// height, height in bytes and the code text. Unknown keys, out-of-range indexes and
        /// cancelled jobs are ignored.
        /// </summary>
        public void QueueImageData(int imageNumber, Guid key, int index, bool printImage)
        {
            if (_jobCancelled)
            {
                return;
            }

            IReadOnlyList<ImageCodeData> codes;
            if (!PrintedTextUtilities.TryGetImageCodes(key, out codes) )
            {
                //Don't Throw. This is not a critical error, just try to keep going. could be user error.
                return;
            }

            if (index < 0 || index >= codes.Count)
            {
                //Don't Throw. This is not a critical error, just try to keep going.. could be user error.
                return;
            }

            LogToFile("Received '{0} {1}' on status channel", imageNumber, "queue_image_data".ToUpperInvariant());
            ImageCodeData data = codes[index];

            string parameters = String.Format("P1+0-000000000;{0}_0_0_0;STR$LGO>text>1:1\x01EG----;;{1:D5};{2};{3};{4};{5}",
                                                                                "Arial", data.ByteCount, data.Width, data.Height, data.HeightInBytes, data.Code);
            QueueImage(imageNumber, parameters, printImage);
        }

        /// <summary>
        /// Stores images named in a job's command list ahead of time on a background task. Lines
        /// starting with ` or $ are skipped, and a line ending in queue_image_data is parsed by
        /// PrinterQueue, which returns null for pairs already registered. Each image is therefore
        /// stored once and never printed here. The task stops when PrequeueCancelToken is cancelled
        /// or the job is cancelled, and does nothing but clear the token when printer info was
        /// never loaded.
        /// </summary>
        public void PrequeuePrinterImages(List<string> jobCommands)
        {
            if( PrinterInfo == null )
            {
                PrequeueCancelToken = null;
                return;
            }

            PrequeueCancelToken = new CancellationTokenSource();
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

                    CancellationToken ct = PrequeueCancelToken.Token;
                    foreach (string command in jobCommands)
                    {
                        if (ct.IsCancellationRequested)
                        {
                            break;
                        }

                        if (_jobCancelled)
                        {
                            break;
                        }

                        if (command.StartsWith("`", StringComparison.Ordinal))
                        {
                            continue;
                        }

                        if (command.StartsWith("$", StringComparison.Ordinal))
                        {
                            continue;
                        }

                        if (command.EndsWith("queue_image_data"))
                        {
                            int imageNumber;
                            var info = PrinterQueue.ParseQueueImageDataString(command, out imageNumber);
                            if (info != null)
                            {
                                QueueImageData(imageNumber, info.Key, info.Index, false);
                            }
                        }
                    }
                }
                finally
                {
                    // Priority is restored because the thread-pool thread outlives this task.
                    Thread.CurrentThread.Priority = ThreadPriority.Normal;
                    PrequeueCancelToken = null;
                }
            }, PrequeueCancelToken.Token);
        }

        /// <summary>
        /// Receives each formatted line from LogToFile.
        /// </summary>
        public delegate void LogToFileDelegate(string message);
    }
}
