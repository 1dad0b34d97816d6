/*
 * Finds machines that serve any of the given named pipes and lists them for the discovery dialog.
 * Detect, run by the constructor and by DetectCommand, starts
 * NetworkUtilities.GetComputerNamesFromArpAsync with NetworkComputerCallback. Each new short name
 * gets a background TryConnect task, while blank and repeated names only count as done. TryConnect
 * opens a net use session, queries the first pipe that connects, and posts the server to
 * DetectedServers. A pass ends when finished names reach TotalNames or a callback sees
 * cancellation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.IO;
using GalaSoft.MvvmLight.Command;

namespace Quaneren.Common.UI.NamedPipeDiscovery
{
    public class NamedPipeDiscoverWindowContext : ObservableObject
    {
        /// <summary>
        /// One second, used both as the pipe connect timeout and as the longest wait for net.exe.
        /// </summary>
        private const int ConnectionTimeoutMilliseconds = 1000;

        private readonly string _username;
        private readonly string _password;
        private readonly ReadOnlyCollection<string> _pipeNames;
        /// <summary>
        /// Short names already probed in the current pass, so a host reported twice is probed once;
        /// cleared by CleanupDetection.
        /// </summary>
        private readonly List<string> _hostNames = new List<string>();

        private bool _isDetecting;
        private int _progressCounter;
        /// <summary>
        /// Replaced by each Detect; the constructor's Detect call creates it before Connect or
        /// Cancel can run.
        /// </summary>
        private CancellationTokenSource _cts;
        private double _progressPercentage;
        private NamedPipeServerInformation _selectedServer;

        public ObservableCollection<NamedPipeServerInformation> DetectedServers { get; } = new ObservableCollection<NamedPipeServerInformation>();

        public NamedPipeDiscoverWindowContext(string username, string password, ReadOnlyCollection<string> pipeNames)
        {
            _username = username;
            _password = password;
            _pipeNames = pipeNames;

            Detect();
        }

        public double ProgressPercentage
        {
            get => _progressPercentage;
            set => Set(() => ProgressPercentage, ref _progressPercentage, value);
        }

        public Visibility ProgressVisibility => _isDetecting ? Visibility.Visible : Visibility.Hidden;

        public NamedPipeServerInformation SelectedServer
        {
            get => _selectedServer;
            set
            {
                Set(() => SelectedServer, ref _selectedServer, value);
                ConnectCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Quotes a value for a Windows command line. Backslashes before a quote are doubled and
        /// the quote is escaped. Trailing backslashes are doubled so they do not escape the closing
        /// quote. For example, dir\ becomes "dir\\" and a\"b becomes "a\\\"b", while null becomes
        /// "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Runs net.exe hidden and kills it after ConnectionTimeoutMilliseconds; any exception is
        /// swallowed, so a failed net use never stops a probe.
        /// </summary>
        private static void RunNetworkCommand(string arguments)
        {
            try
            {
                var process = new Process();
                process.StartInfo.FileName = "net.exe";
                process.StartInfo.Arguments = arguments;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                if (!process.WaitForExit(ConnectionTimeoutMilliseconds))
                {
                    process.Kill();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Guarded by _isDetecting, so repeated calls reset only once. DetectedServers is left
        /// intact, so found servers stay listed.
        /// </summary>
        private void CleanupDetection()
        {
            if (!_isDetecting)
            {
                return;
            }

            _isDetecting = false;
            _progressCounter = 0;
            _hostNames.Clear();
            ProgressPercentage = 0;
            RaisePropertyChanged(() => ProgressVisibility);
            DetectCommand.RaiseCanExecuteChanged();
        }

        private void IncrementProgress(double total)
        {
            // The int counter is divided by a double, so with a total of 4, the third finished
            // host gives 3 / 4 * 100 = 75.
            ProgressPercentage = (++_progressCounter / total) * 100;
            if (_progressCounter >= total)
            {
                CleanupDetection();
            }
        }

        private void TryConnect(object data)
        {
            var result = (ComputerNamesFromArpResult)data;
            var share = QuoteArgument("\\\\" + result.ShortName);
            // Credentials are passed only when both are non-blank, with /persistent:no.
            if (!string.IsNullOrWhiteSpace(_username) && !string.IsNullOrWhiteSpace(_password))
            {
                RunNetworkCommand($"use {share} /user:{QuoteArgument(_username)} {QuoteArgument(_password)} /persistent:no");
            }
            else
            {
                RunNetworkCommand($"use {share}");
            }

            // Pipe names are tried in order; a connect timeout or I/O error moves on to the next,
            // and the first exchange that completes ends the loop.
            foreach (var pipeName in _pipeNames)
            {
                try
                {
                    var pipeStream = new NamedPipeClientStream(result.ShortName, pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                    pipeStream.Connect(ConnectionTimeoutMilliseconds);

                    Thread.Sleep(100);
                    // Cancellation is checked before the request and again before posting; a pass
                    // cancelled before either check posts nothing for this host.
                    if (!result.CancellationToken.IsCancellationRequested)
                    {
                        NamedPipeIO.Write(pipeStream, "Description");
                        var description = NamedPipeIO.ReadString(pipeStream);
                        var server = new NamedPipeServerInformation(result.ShortName, description);

                        if (!result.CancellationToken.IsCancellationRequested)
                        {
                            // Posted to the dispatcher without waiting, because this runs on a
                            // worker thread.
                            Application.Current.Dispatcher.BeginInvoke((Action)(() => DetectedServers.Add(server)));
                        }
                    }

                    NamedPipeIO.Write(pipeStream, "Disconnect");
                    pipeStream.Close();
                    pipeStream.Dispose();
                    break;
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            // Each probed host counts once toward progress, answered or not, and the count runs on
            // the dispatcher.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => IncrementProgress(result.TotalNames)));

            RunNetworkCommand($"use {share} /delete");
        }

        private void NetworkComputerCallback(ComputerNamesFromArpResult result)
        {
            if (result.CancellationToken.IsCancellationRequested)
            {
                CleanupDetection();
                return;
            }

            // Blank and repeated names count as finished at once, so the total can still be
            // reached.
            if (string.IsNullOrWhiteSpace(result.Name))
            {
                IncrementProgress(result.TotalNames);
                return;
            }

            if (_hostNames.Contains(result.ShortName))
            {
                IncrementProgress(result.TotalNames);
                return;
            }

            _hostNames.Add(result.ShortName);
            // Passing the token lets a pass cancelled before the task starts skip the probe.
            Task.Factory.StartNew(TryConnect, result, result.CancellationToken);
        }

        private void Detect()
        {
            if (!CanDetect())
            {
                return;
            }

            _isDetecting = true;
            _progressCounter = 0;
            ProgressPercentage = 0;
            RaisePropertyChanged(() => ProgressVisibility);
            DetectCommand.RaiseCanExecuteChanged();

            DetectedServers.Clear();

            _cts = new CancellationTokenSource();

            NetworkUtilities.GetComputerNamesFromArpAsync(_cts.Token, NetworkComputerCallback);
        }

        private bool CanDetect()
        {
            return !_isDetecting;
        }

        public RelayCommand DetectCommand => _detectCommand ?? (_detectCommand = new RelayCommand(Detect, CanDetect));
        private RelayCommand _detectCommand;

        private void Connect()
        {
            if (!CanConnect())
            {
                return;
            }

            // Connect only cancels the running pass; it does not close the window.
            _cts.Cancel();
        }

        private bool CanConnect()
        {
            return SelectedServer != null;
        }

        public RelayCommand ConnectCommand => _connectCommand ?? (_connectCommand = new RelayCommand(Connect, CanConnect));
        private RelayCommand _connectCommand;

        private void Cancel()
        {
            // Cancels the current pass without closing the window.
            _cts.Cancel();
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));
        private RelayCommand _cancelCommand;
    }
}
