/*
 * Drives a label printer over a text channel so that one label is printed per pattern copy, with
 * the next label printed only after the printer reports the previous one taken. EnqueueLabels
 * loads a batch, prints the first label and turns on sensor querying. A background loop started by
 * the constructor then sends a status query once a second while querying is on and no reply is
 * pending. Two-digit replies reach HandleLabelPrinterStatus through the base monitor's pattern
 * list: on code 0 it counts the label, raises LabelTaken and prints the next copy, or, when the
 * queue is empty, waits out the conveyor delay and sends "cancel_labeling" on the status channel.
 * SendSetupCommands configures the printer from the selected template, and WaitForRemainingLabels
 * blocks until that final stop has completed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Core;
using Quaneren.Core.Imaging;
using Quaneren.Core.Plotting.LabelPrinting;
using Quaneren.Plotting.Channels;

namespace Quaneren.Plotting.Drivers
{
    public sealed class LabelPrinterMonitor : ChannelMonitor
    {

        private readonly ActiveChannel _printerChannel;
        private readonly ActiveChannel _statusChannel;
        private readonly ILabelPrintingSettings _settings;
        private readonly PrinterMonitor.LogToFileDelegate _logDelegate;

        /// <summary>
        /// Counts the status-0 replies since the last EnqueueLabels; it is read through
        /// CurrentLabelsTaken.
        /// </summary>
        private int _labelsTaken;
        private Queue<NumberedCopy> _copiesToPrint = new Queue<NumberedCopy>();
        private LabelPrintingDataSource _currentDataSource;
        private bool _isQueryingSensor;
        /// <summary>
        /// Set when a status query is sent and cleared by any two-digit reply, so the poll loop
        /// keeps at most one query outstanding.
        /// </summary>
        private bool _isWaitingForResponse;
        /// <summary>
        /// Set by WaitForRemainingLabels, which makes the final stop skip the conveyor delay.
        /// </summary>
        private bool _isDisconnecting;
        /// <summary>
        /// Serializes StopQueryingSensor, so a second caller waits until a stop already in
        /// progress, including its delay, has sent cancel_labeling.
        /// </summary>
        private readonly object _printerChannelWaitLock = new object();

        public LabelPrinterMonitor(ActiveChannel printerChannel, ActiveChannel statusChannel, ILabelPrintingSettings settings, PrinterMonitor.LogToFileDelegate logDelegate) :
            base(printerChannel, new Dictionary<string, Action<Match>>(), RegexOptions.IgnorePatternWhitespace | RegexOptions.Multiline, false)
        {
            _printerChannel = printerChannel;
            _statusChannel = statusChannel;
            _settings = settings;
            _logDelegate = logDelegate;

            // Matches a line holding exactly two digits plus optional trailing whitespace, e.g.
            // "00" or "13", and sends each match to HandleLabelPrinterStatus.
            PatternResponseList.Add(new Tuple<Regex, Action<Match>>(new Regex(@"^[0-9][0-9]\s*$", RegexOptions.IgnorePatternWhitespace | RegexOptions.Multiline), HandleLabelPrinterStatus));

            // The poll loop runs from construction until disposal but sends nothing until
            // BeginQueryingSensor sets the flag.
            Task.Factory.StartNew(QueryLabelPrinterSensorTask);
        }

        public void SendSetupCommands()
        {
            var conv = new LengthConverter(LengthUnits.Inches);

            // Template sizes are converted with an inches LengthConverter and rounded to whole
            // numbers by F0, so a height that converts to 2.4 is sent as 2.
            _printerChannel.Send($"^Q{conv.FromNative(_settings.SelectedLabelTemplate.Size.Height):F0},{3}\r");

            _printerChannel.Send($"^W{conv.FromNative(_settings.SelectedLabelTemplate.Size.Width):F0}\r");

            _printerChannel.Send($"^H{2}\r");

            _printerChannel.Send($"^P1\r");

            _printerChannel.Send($"^S{5}\r");

            _printerChannel.Send($"^AT\r");
            _printerChannel.Send($"^C1\r");
            _printerChannel.Send($"^R0\r");
            _printerChannel.Send($"~Q+0\r");
            _printerChannel.Send($"^O1\r");
            _printerChannel.Send($"^D0\r");
            _printerChannel.Send($"^E{16}\r");
            _printerChannel.Send($"~R255\r");

            _printerChannel.Send($"^XSET,IMMEDIATE,1\r");
        }

        public event EventHandler LabelTaken;

        public int CurrentLabelsTaken => _labelsTaken;

        public void EnqueueLabels(IEnumerable<NumberedCopy> copies, LabelPrintingDataSource source)
        {
            // Breaks into an attached debugger if copies from an earlier batch are still queued;
            // the new batch then replaces them.
            if (_copiesToPrint.Any())
                Debugger.Break();

            _copiesToPrint = new Queue<NumberedCopy>(copies);
            _labelsTaken = 0;
            _currentDataSource = source;

            _logDelegate($"Enqueued {_copiesToPrint.Count} patterns for labeling");

            // The batch must hold at least one copy, because PrintNextLabel dequeues
            // unconditionally and Queue.Dequeue throws on an empty queue.
            PrintNextLabel();
            BeginQueryingSensor();
        }

        private void HandleLabelPrinterStatus(Match m)
        {
            // Cleared before anything else, so the poll loop may send the next query whatever the
            // code is.
            _isWaitingForResponse = false;

            // int.Parse accepts the trailing whitespace that the regex allows; "00" parses to 0.
            var status = int.Parse(m.Value);

            switch (status)
            {
                case 0: // Ready
                    // Code 0 is taken to mean the previous label was removed: the count rises and
                    // LabelTaken fires before the next label is printed, on whichever thread
                    // delivers the reply.
                    _labelsTaken++;
                    LabelTaken?.Invoke(this, EventArgs.Empty);

                    if (!_copiesToPrint.Any())
                    {
                        // With the queue empty, this blocks the reply handler for
                        // LastLabelConveyDelay seconds before cancel_labeling is sent.
                        StopQueryingSensor(waitBeforeStoppingLabelingOnPlotter: true);
                        _logDelegate("No labels left to print");
                    }
                    else
                    {
                        PrintNextLabel();
                    }
                    break;
                case 13: // Waiting for labels to be taken
                    _logDelegate("Waiting for label to be taken.");
                    break;
                default:
                    _logDelegate($"Printer returned code {status}");
                    return;
            }
        }

        private void BeginQueryingSensor()
        {
            // Repeated calls while querying is already on send start_labeling only once.
            if (!_isQueryingSensor)
            {
                _logDelegate("Start querying sensor.");
                _isQueryingSensor = true;
                _statusChannel.Send("start_labeling");
            }
        }

        private void StopQueryingSensor(bool waitBeforeStoppingLabelingOnPlotter)
        {
            lock (_printerChannelWaitLock)
            {
                if (_isQueryingSensor)
                {
                    _logDelegate("Stop querying sensor.");
                    // Cleared before the delay, so WaitForRemainingLabels can leave its loop while
                    // this call is still sleeping.
                    _isQueryingSensor = false;

                    if (waitBeforeStoppingLabelingOnPlotter && !_isDisconnecting)
                    {
                        // Wait for the delay between the label printer sensor and the
                        // pattern coming off the conveyor.
                        _logDelegate("Starting wait.");
                        Thread.Sleep(TimeSpan.FromSeconds(_settings.LastLabelConveyDelay));
                        _logDelegate("Ending wait.");
                    }

                    _statusChannel.Send("cancel_labeling");
                }
            }
        }

        /// <summary>
        /// Blocks the caller, checking every 100 ms, until the last label reply has turned querying
        /// off; it returns at once if querying was never started.
        /// </summary>
        public void WaitForRemainingLabels()
        {
            _isDisconnecting = true;
            while (_isQueryingSensor)
            {
                Thread.Sleep(100);
            }

            // The flag is already false here, so this call skips its own stop and only waits on
            // the lock for a stop that may still be sleeping through the conveyor delay.
            StopQueryingSensor(waitBeforeStoppingLabelingOnPlotter: false);
        }

        private void PrintNextLabel()
        {
            var copy = _copiesToPrint.Dequeue();
            // Each label is sent as a "^L" line, one command per non-empty element, an optional
            // number, then "E".
            _printerChannel.Send("^L\r");

            foreach (var element in _settings.SelectedLabelTemplate.Elements)
            {
                // Elements with no source, or whose text resolves to null or whitespace, put
                // nothing on the label.
                if (element.TextSource == ValueSource.None)
                    continue;

                var elementText = GetLabelElementText(element, copy.Copy.Source);

                if (string.IsNullOrWhiteSpace(elementText))
                    continue;

                switch (element)
                {
                    case LabelText lText:
                        // Fields in order: the size letter from GetSizeCode, left, top, fixed
                        // values, then the text itself.
                        var sText = $"A{GetSizeCode(lText.FontSize)},{lText.Left},{lText.Top},1,1,0,0E,{elementText}\r";
                        _printerChannel.Send(sText);
                        break;
                    case LabelBarcode barcode:

                        var version = BarcodeImageUtility.GetLabelPrinterQrCodeVersion(elementText);
                        // Module width is the barcode width divided by the module count for that
                        // version, truncated; e.g. width 200 with 25 modules gives 8.
                        var magWidth = (int)((double)barcode.Width / barcode.GetModuleCount(version));

                        // The data length goes in the command ahead of the data line, so it is
                        // taken from elementText itself.
                        var sBarcode = $"W{barcode.Left},{barcode.Top},5,2,M{version},8,{magWidth},{elementText.Length},0\r{elementText}\r";
                        _printerChannel.Send(sBarcode);
                        break;
                }
            }

            // Copies that cannot display a number print no number, but every label ends with "E".
            if (copy.CanDisplayNumber)
            {
                var numberCommand = GetLabelNumberCommand(copy.Number, _settings.SelectedLabelTemplate.Size);

                _printerChannel.Send(numberCommand);
            }

            _printerChannel.Send("E\r");

            _logDelegate($"Printed label, {_copiesToPrint.Count} patterns remaining");
        }

        private void QueryLabelPrinterSensorTask()
        {
            while (!IsDisposed)
            {
                // Both flags must allow it: no query goes out while idle or while a reply is still
                // pending.
                if (_isQueryingSensor && !_isWaitingForResponse)
                {
                    _logDelegate("Querying printer status...");
                    _isWaitingForResponse = true;
                    _printerChannel.Send("~S,CHECK");
                }

                // Wait 1s before deciding whether to query again
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Resolves one element's text from the copy's pattern or the current batch's data source;
        /// a missing group or too few custom data entries give an empty string, and an unknown
        /// source throws.
        /// </summary>
        private string GetLabelElementText(LabelElement element, Core.Pattern pattern)
        {
            switch (element.TextSource)
            {
                case ValueSource.None:
                    return string.Empty;
                case ValueSource.PatternBinId:
                    return pattern.ExtendedPatternProperties.BinId;
                case ValueSource.PatternOrderId:
                    return pattern.ExtendedPatternProperties.OrderId;
                case ValueSource.PatternGroup:
                    if (!_currentDataSource.Project.PatternGroups.TryGetValue(pattern.Group, out var group))
                        return string.Empty;
                    return group.Name;
                case ValueSource.PatternName:
                    return pattern.Name;
                case ValueSource.MaterialName:
                    return _currentDataSource.Nest.Material.Template.FriendlyName;
                case ValueSource.MaterialId:
                    return _currentDataSource.Nest.Material.Template.MaterialId;
                case ValueSource.JobCustomData1:
                    // The null-conditional makes a null CustomData compare as false, so that case
                    // also yields an empty string.
                    if (!(_currentDataSource.JobOptions.CustomData?.Count > 0))
                        return string.Empty;
                    return _currentDataSource.JobOptions.CustomData[0].Value;
                case ValueSource.JobCustomData2:
                    if (!(_currentDataSource.JobOptions.CustomData?.Count > 1))
                        return string.Empty;
                    return _currentDataSource.JobOptions.CustomData[1].Value;
                case ValueSource.JobCustomData3:
                    if (!(_currentDataSource.JobOptions.CustomData?.Count > 2))
                        return string.Empty;
                    return _currentDataSource.JobOptions.CustomData[2].Value;
                case ValueSource.JobCustomData4:
                    if (!(_currentDataSource.JobOptions.CustomData?.Count > 3))
                        return string.Empty;
                    return _currentDataSource.JobOptions.CustomData[3].Value;
                case ValueSource.NestName:
                    return _currentDataSource.Nest.Name;
                case ValueSource.NestPly:
                    return _currentDataSource.Nest.Ply.ToString();
                case ValueSource.Date:
                    // Date and time use the local clock at the moment the label is printed, in the
                    // current culture's formats.
                    return DateTime.Now.ToShortDateString();
                case ValueSource.Time:
                    return DateTime.Now.ToShortTimeString();
                case ValueSource.DateTime:
                    return DateTime.Now.ToString("g");
                case ValueSource.PlotterName:
                    return _currentDataSource.Plotter.ConnectionInfo.Name;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static string GetSizeCode(LabelTextSize textSize)
        {
            // Only these five sizes map to a letter; any other value throws.
            switch (textSize)
            {
                case LabelTextSize.FontSize10:
                    return "C";
                case LabelTextSize.FontSize12:
                    return "D";
                case LabelTextSize.FontSize14:
                    return "E";
                case LabelTextSize.FontSize18:
                    return "F";
                case LabelTextSize.FontSize24:
                    return "G";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static string GetLabelNumberCommand(int number, LabelTemplateSize size)
        {
            // Trace for height 2, width 3 and number 42: y = round(203 × 1.803) − 10 = 356, and x
            // = 609 − 2 × 27 − 10 = 545.
            var y = (int)Math.Round(203.0 * (size.Height - 0.197)) - 10;
            var digits = number.ToString().Length;
            // Each extra digit moves the start 27 to the left, so longer numbers end at about the
            // same right-hand position.
            var x = 203 * size.Width - digits * 27 - 10;
            return $"A{GetSizeCode(LabelTextSize.FontSize18)},{x},{y},1,1,0,0E,{number}\r";
        }
    }
}
