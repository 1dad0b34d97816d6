/*
 * Keeps one process-wide connection to a TIJ printer in static fields and exposes the printer's
 * information and job notifications through it. ConnectToPrinter drops any existing channel and
 * monitor and builds a new TcpIPChannel on DefaultTijPort. It wraps that channel in a
 * PrinterMonitor that also gets the caller's status channel, then connects and loads the printer
 * info. Job methods forward to the monitor only while it exists and is not disposed, and
 * DisposeConnection or ShutdownPrinterManager release both objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Printing;
using Quaneren.Plotting.Channels;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting.Drivers
{
    public class PrinterConnectionManager
    {
        public const int DefaultTijPort = 10200;
        /// <summary>
        /// Shared by ConnectToPrinter, StatusChannelDisposed and EndOfJob so that loading and
        /// refreshing printer info and detaching the status channel never run at the same time.
        /// </summary>
        private static readonly object PrinterInfoLock = new object();
        private static ActiveChannel _tijChannel = null;

        /// <summary>
        /// Replaced on each connect and cleared by StatusChannelDisposed; while it is null,
        /// LogEvent writes nothing.
        /// </summary>
        private static PrinterMonitor.LogToFileDelegate _logToFileDelegate = null;
        
        public static PrinterMonitor TijMonitor { get; private set; } = null;
        
        public static PrinterInfo PrinterInfo
        {
            get
            {
                // Without a monitor the result is null, and BarCodeSupported then reports false.
                if (TijMonitor != null)
                {
                    return TijMonitor.PrinterInfo;
                }

                return null;
            }
        }

        public static bool BarCodeSupported
        {
            get
            {
                return PrinterInfo != null && PrinterInfo.BarCodeSupported;
            }
        }

        private static void LogEvent(string format, params object[] args)
        {
            if (_logToFileDelegate != null)
            {
                // The invariant culture keeps numbers in log lines independent of the machine's
                // locale.
                _logToFileDelegate.Invoke(string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        public static PrinterInfo ConnectToPrinter(string printerIpAddress, ActiveChannel statusChannel,
            CancellationTokenSource connectionCancelToken, PrinterMonitor.LogToFileDelegate logDelegate = null)
        {
            // This is stored before any disposal, so the disposal messages below already go to the
            // new caller's log.
            _logToFileDelegate = logDelegate;

            if (_tijChannel != null && _tijChannel.IsDisposed)
            {
                _tijChannel = null;
            }

            if (TijMonitor != null && TijMonitor.IsDisposed)
            {
                TijMonitor = null;
            }

            if (_tijChannel == null || TijMonitor == null)
            {
                DisposeConnection();
            }

            // This compares the requested address with the address of the live channel.
            if (_tijChannel != null &&
                printerIpAddress.Equals(((TcpIPChannelInfo)_tijChannel.ChannelInfo).Address) == false)
            {
                DisposeConnection();
            }

            // Any channel and monitor still alive are closed before new ones replace them.
            DisposeConnection();

            LogEvent("Initializing TIJ connection...");

            // Create the printer communication channel
            _tijChannel = new TcpIPChannel(new TcpIPChannelInfo(printerIpAddress, DefaultTijPort), 4000);
           
            LogEvent($"TIJ Channel #{_tijChannel.Id} created.");
            
            // Hook up the channels to the printer monitor
            TijMonitor = new PrinterMonitor(_tijChannel, statusChannel, logDelegate,
                new Dictionary<string, Action<Match>>(), RegexOptions.IgnoreCase);

            LogEvent("connecting to TIJ channels...");
            // Connecting happens after the monitor is attached to the channel and before the
            // printer info is requested.
            _tijChannel.Connect(connectionCancelToken);

            lock (PrinterInfoLock)
            {
                LogEvent("Getting TIJ Status");
                return TijMonitor.LoadPrinterInfo();
            }
        }

        public static void StatusChannelDisposed()
        {
            if (TijMonitor != null)
            {
                lock (PrinterInfoLock)
                {
                    TijMonitor.StatusChannel = null;
                     // After the status channel is gone, logging stops until the next
                     // ConnectToPrinter supplies a delegate.
                     _logToFileDelegate = null;
                }
            }
        }

        public static void DisposeConnection()
        {
            // The early return keeps repeated calls from writing disposal messages when nothing is
            // held.
            if (TijMonitor == null && _tijChannel == null)
            {
                return;
            }
            
            LogEvent("Disposing of TIJ connection...");

            // The monitor is disposed before the channel it was built on.
            if (TijMonitor != null)
            {
                TijMonitor.Dispose();
                TijMonitor = null;
            }

            if (_tijChannel != null)
            {
                // A channel already disposed elsewhere is only forgotten, not disposed a second
                // time.
                if (_tijChannel.IsDisposed == false)
                {
                   _tijChannel.Dispose();
                }

                _tijChannel = null;
            }

            LogEvent("TIJ Connection disposed.");
        }

        public static void ShutdownPrinterManager()
        {
            if (TijMonitor != null || _tijChannel != null)
            {
                // Disposal runs on a background task, so this method returns without waiting for
                // the connection to close.
                Task.Factory.StartNew(DisposeConnection);
            }
        }

        public static void InitializeJob(IPlottingCommandSettings source)
        {
            if (TijMonitor != null && TijMonitor.IsDisposed == false)
            {
                TijMonitor.InitializeJob(source);
            }
        }

        public static void JobCancelled()
        {
            if (TijMonitor != null && TijMonitor.IsDisposed == false)
            {
                TijMonitor.JobCancelled();
            }
        }

        public static void EndOfJob()
        {
            // No refresh is attempted when printer info was never loaded.
            if (TijMonitor != null && TijMonitor.IsDisposed == false && TijMonitor.PrinterInfo != null)
            {
                // The refresh runs in the background under PrinterInfoLock, so it cannot overlap a
                // connect's LoadPrinterInfo.
                Task.Factory.StartNew(() =>
                {
                    lock (PrinterInfoLock)
                    {
                        TijMonitor.UpdatePrinterInfo();
                    }
                });
            }
        }
    }
}
