/*
 * Lets one process ask another, over a local named pipe, to save or reload its environment. The
 * server side creates a pipe, waits asynchronously for a connection, reads a command string and
 * raises the matching event on the application dispatcher. After each handled command the pipe is
 * torn down and recreated so the next client can connect. The static methods are the client side:
 * they connect, send the command and, for a save, wait for the reply.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace Quaneren.Core.IO
{
    public class RemoteControlPipe
    {
        private readonly string _pipeName;
        private NamedPipeServerStream _stream;
        private CancellationTokenSource _cts;

        private const string SuccessResponse = "Success";
        private const string FailedResponse = "Failed";
        private const string SaveEnvironmentCommand = "SaveEnvironment";
        private const string ReloadEnvironmentCommand = "ReloadEnvironment";

        public event EventHandler<SaveEnvironmentEventArgs> SaveEnvironmentRequested;
        public event EventHandler ReloadEnvironmentRequested;


        public RemoteControlPipe(string pipeName)
        {
            if (string.IsNullOrWhiteSpace(pipeName))
                throw new ArgumentNullException(nameof(pipeName));

            _pipeName = pipeName;

            CreatePipe();
        }

        public void Cleanup()
        {
            CleanupPipe();
        }

        private void OnConnection(IAsyncResult result)
        {
            try
            {
                // The stream is null if cleanup ran before this callback; the second check then
                // stops reading from a closed or unconnected pipe.
                _stream?.EndWaitForConnection(result);

                if (_stream == null || !_stream.IsConnected)
                    return;

                // Each string read is handed to ProcessData; the token lets CleanupPipe stop this
                // read by cancelling it.
                NamedPipeIO.ReadAsync(_stream, _cts.Token, ProcessData);
            }
            catch (Exception)
            {
            }
        }

        private void CreatePipe()
        {
            try
            {
                _cts = new CancellationTokenSource();
                _stream = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                // Only one connection is awaited per created stream; RestartPipe creates the
                // stream for the next one.
                _stream.BeginWaitForConnection(OnConnection, null);
            }
            catch (Exception)
            {
            }
        }
        private void CleanupPipe()
        {
            try
            {
                if (_stream?.IsConnected == true)
                {
                    _stream?.Disconnect();
                }

                _stream?.Close();
                _stream?.Dispose();
            }
            catch (Exception)
            {
            }
            finally
            {
                // These run even when disposal throws, so the next CreatePipe starts from a null
                // stream and a new token source, and a read still tied to the old token is
                // cancelled.
                _stream = null;
                _cts?.Cancel();
                _cts = null;
            }
        }

        private void RestartPipe()
        {
            // Queued rather than run inline, so the teardown happens only after the handler that
            // called it returns on the dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                CleanupPipe();
                CreatePipe();
                
            }));
        }

        private void OnSaveEnvironment()
        {
            var eventArgs = new SaveEnvironmentEventArgs();
            SaveEnvironmentRequested?.Invoke(this, eventArgs);
            // The reply reflects IsSuccess as set by a handler; with no subscriber it stays false
            // and the client reads Failed.
            NamedPipeIO.Write(_stream, eventArgs.IsSuccess ? SuccessResponse : FailedResponse);

            // reset the pipe
            RestartPipe();
        }

        private void OnReloadEnvironment()
        {
            ReloadEnvironmentRequested?.Invoke(this, EventArgs.Empty);

            // reset the pipe
            RestartPipe();
        }

        private void ProcessData(string data)
        {
            // Strings other than the two commands are ignored, leaving the pipe connected without
            // a restart.
            switch (data)
            {
                case SaveEnvironmentCommand:
                    // the event needs to execute on the main dispatcher thread
                    Application.Current.Dispatcher.Invoke(OnSaveEnvironment);
                    break;
                case ReloadEnvironmentCommand:
                    Application.Current.Dispatcher.Invoke(OnReloadEnvironment);
                    break;
            }
        }

        public static bool SaveEnvironment(string processName, string pipeName)
        {
            try
            {
                // The command is only sent when exactly one process has this name; zero or two
                // matches return false without connecting.
                if (Process.GetProcessesByName(processName).Length == 1)
                {
                    var clientPipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.None);
                    // Waits at most 1000 ms for the server; a timeout is caught below and gives
                    // false.
                    clientPipe.Connect(1000);
                    NamedPipeIO.Write(clientPipe, SaveEnvironmentCommand);
                    // True only when the server answered with the exact success string.
                    return NamedPipeIO.ReadString(clientPipe) == SuccessResponse;
                }
            }
            catch (Exception)
            {
                // don't need to communicate a failure to the consumer
            }

            return false;
        }

        public static bool ReloadEnvironment(string processName, string pipeName)
        {
            try
            {
                if (Process.GetProcessesByName(processName).Length == 1)
                {
                    var clientPipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.None);
                    clientPipe.Connect(1000);
                    NamedPipeIO.Write(clientPipe, ReloadEnvironmentCommand);
                    // True once the command is written; no reply is read, so this does not show
                    // whether the reload happened.
                    return true;
                }
            }
            catch (Exception)
            {
                // don't need to communicate a failure to the consumer
            }

            return false;
        }
    }
}
