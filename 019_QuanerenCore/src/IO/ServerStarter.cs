/*
 * Asks a spawn pipe on the named server to create a dedicated server pipe for the current process,
 * and reports the outcome on the dispatcher. Connect opens a client stream and connects
 * asynchronously with a one-second timeout. The continuation then runs the sequence that
 * ServerCollectionManager.NewServer answers: "NewServer", the process information as XML, a
 * serialized result read back, then "Disconnect". Each attempt that reaches the continuation ends
 * in Cleanup, which disposes the stream and cancels the token source.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Quaneren.Core.IO {

    public class ServerStarter {
        private readonly string _serverName;
        private readonly Dispatcher _dispatcher;
        private readonly string _applicationNameOverride;
        private readonly string _suffix;

        private const DispatcherPriority UpdatePriority = DispatcherPriority.Normal;
        private CancellationTokenSource _cts;
        private NamedPipeClientStream _stream;

        public ServerStarter(string serverName, Dispatcher dispatcher, string applicationNameOverride = null, string suffix = null) {
            _serverName = serverName;
            _dispatcher = dispatcher;
            _applicationNameOverride = applicationNameOverride;
            _suffix = suffix;
        }

        private void Cleanup() {
            _stream?.Close();
            _stream?.Dispose();
            _stream = null;
            _cts?.Cancel();
            _cts = null;
        }

        public event EventHandler ConnectionSuccessful;
        public event EventHandler<NewServerResultsEventArgs> ConnectionFailed;

        /// <summary>
        /// Raises the event asynchronously on the dispatcher; when there is no dispatcher, the
        /// event is not raised.
        /// </summary>
        private void Dispatch(EventHandler handler) {
            if (handler != null) {
                _dispatcher?.BeginInvoke(handler, UpdatePriority, this, EventArgs.Empty);
            }
        }

        private void Dispatch<T>(EventHandler<T> handler, T e) {
            if (handler != null) {
                _dispatcher?.BeginInvoke(handler, UpdatePriority, this, e);
            }
        }

        /// <summary>
        /// A cancelled or faulted connect, such as one that hits the 1000 ms timeout, is reported
        /// as Unknown. An exception during the exchange is reported with the exception instead of a
        /// result code.
        /// </summary>
        private void OnConnection(Task task) {
            if (task.IsCanceled || task.IsFaulted) {
                Dispatch(ConnectionFailed,
                    new NewServerResultsEventArgs(new NewServerResultsData(NewServerResult.Unknown)));
                Cleanup();
                return;
            }
            XElement append = NamedPipeClientServerInformation.GetCurrentProcessInformationElement(
                _applicationNameOverride, _suffix);
            try {
                NamedPipeIO.Write(_stream, "NewServer");
                NamedPipeIO.Write(_stream, append.ToString());
                NewServerResultsData data =
                    NamedPipeSerializableData.Deserialize<NewServerResultsData>(
                        NamedPipeIO.ReadBytes(_stream));
                NamedPipeIO.Write(_stream, "Disconnect");
                if (data.Result == NewServerResult.Success) {
                    Dispatch(ConnectionSuccessful);
                } else {
                    Dispatch(ConnectionFailed, new NewServerResultsEventArgs(data));
                }
            } catch (Exception e) {
                Dispatch(ConnectionFailed, new NewServerResultsEventArgs(e));
            }
            Cleanup();
        }

        /// <summary>
        /// Any earlier attempt's token is cancelled first. Since the continuation is bound to the
        /// token, calling Cancel before the continuation starts keeps OnConnection from running,
        /// and no event is raised. Exceptions while creating the stream raise ConnectionFailed
        /// directly on the calling thread, not through the dispatcher.
        /// </summary>
        public void Connect(string pipeName) {
            try {
                _cts?.Cancel();
                _cts = new CancellationTokenSource();
                _stream = new NamedPipeClientStream(_serverName, pipeName, PipeDirection.InOut, PipeOptions.None);
                _stream.ConnectAsync(1000, _cts.Token).ContinueWith(OnConnection, _cts.Token);
            } catch (Exception e) {
                ConnectionFailed?.Invoke(this, new NewServerResultsEventArgs(e));
            }
        }

        /// <summary>
        /// Only cancels the token and forgets it; the stream is disposed only in Cleanup.
        /// </summary>
        public void Cancel() {
            _cts?.Cancel();
            _cts = null;
        }
    }
}
