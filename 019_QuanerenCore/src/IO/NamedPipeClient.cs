/*
 * Connects as a client to the pipe named by the server information's computer and application pipe
 * name, then starts the base class's asynchronous read loop under the shared
 * CancellationTokenSource. Start creates that token source and the stream. Disconnect sends a text
 * notice, cancels the same token and tears the stream down, so it relies on Start having run
 * first. Progress and failures are reported through the base class's ReportEvent.
 */
using System;
using System.IO.Pipes;
using System.Security.Principal;
using System.Threading;
using Quaneren.Core.Properties;

namespace Quaneren.Core.IO {
    public class NamedPipeClient : NamedPipeBase {
        /// <summary>
        /// Milliseconds passed to Connect in Start; 6000 unless the caller gives another value.
        /// </summary>
        private readonly int _connectionTimeout;
        private NamedPipeClientStream _stream;

        public NamedPipeClient(NamedPipeClientServerInformation serverInformation, int connectionTimeout = 6000) : base(
            serverInformation) {
            _connectionTimeout = connectionTimeout;
        }

        public override PipeStream Stream => _stream;

        /// <summary>
        /// Returns false if a stream already exists, so a second Start on a live client does
        /// nothing. Any failure, a connection timeout included, is reported as an error event, and
        /// the stream is disposed and set to null so Start can be tried again.
        /// </summary>
        public override bool Start() {
            if (_stream != null) return false;
            CancellationTokenSource = new CancellationTokenSource();
            try {
                _stream = new NamedPipeClientStream(ClientServerInformation.ComputerName,
                    ClientServerInformation.ApplicationPipeName,
                    PipeDirection.InOut, PipeOptions.Asynchronous);
                ReportEvent(Quaneren.Core.Properties.Resources.CreatedClientPipeEventMessage);
                // Blocks for up to _connectionTimeout milliseconds; if no server answers in time,
                // Connect throws and the catch below handles it.
                _stream.Connect(_connectionTimeout);

                // ReSharper disable once AssignNullToNotNullAttribute
                if (ReadAsync(CancellationTokenSource.Token, ProcessData) == null) return false;
                
                ReportEvent(Quaneren.Core.Properties.Resources.ConnectedToServerEventMessage);

                Thread.Sleep(200);
                return true;
            } catch (Exception e) {
                ReportEvent(e.Message, null, NamedPipeEventDirection.None, NamedPipeEventIcon.Error);
                _stream?.Dispose();
                _stream = null;
            }

            return false;
        }

        public override void Disconnect(bool sendNotification = true) {
            // A cancelled token means Disconnect has already run, so repeat calls return at once.
            if (CancellationTokenSource.IsCancellationRequested) return;
            if (sendNotification) {
                try {
                    NamedPipeIO.Write(_stream, "Disconnect");
                    ReportEvent("Disconnect", null, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Normal);
                } catch (Exception e) {
                    ReportEvent("Disconnect", e.Message, NamedPipeEventDirection.Transmit,
                        NamedPipeEventIcon.Error);
                }
            }
            ReportEvent(Quaneren.Core.Properties.Resources.ClosingPipeStreamEventMessage);
            // The token is cancelled before the stream is closed, so the read loop started in
            // Start sees cancellation rather than only a closed stream.
            CancellationTokenSource.Cancel();
            try {
                _stream?.Close();
                _stream?.Dispose();
                _stream = null;
            } catch (Exception) {
                // ignored
            }
            base.Disconnect(sendNotification);
        }
    }
}
