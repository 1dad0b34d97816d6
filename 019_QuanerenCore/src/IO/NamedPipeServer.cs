using System;
using System.Globalization;
using System.IO.Pipes;
using System.Threading;
using Quaneren.Core.Properties;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// Server end of a named pipe, named after <see cref="NamedPipeClientServerInformation.ApplicationPipeName"/>.
    /// It serves one client; once that client has connected, <see cref="NamedPipeBase.Connected"/> is raised
    /// and messages are read until the pipe is disconnected.
    /// </summary>
    public class NamedPipeServer : NamedPipeBase
    {
        private NamedPipeServerStream _stream;

        public NamedPipeServer(NamedPipeClientServerInformation clientServerInformation) : base(clientServerInformation)
        {
        }

        public override PipeStream Stream => _stream;

        public override bool Start()
        {
            // Start works only while no stream exists; after Disconnect clears it, Start can be
            // called again.
            if (_stream != null) return false;
            CancellationTokenSource = new CancellationTokenSource();
            try
            {
                _stream = new NamedPipeServerStream(ClientServerInformation.ApplicationPipeName, PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                ReportEvent(Resources.CreatedServerPipeStreamEventMessage);
                // The stream is passed as state so the callback can tell whether it is still the
                // current one.
                _stream.BeginWaitForConnection(OnConnection, _stream);
                return true;
            }
            catch (Exception e)
            {
                ReportEvent(e.Message, null, NamedPipeEventDirection.None, NamedPipeEventIcon.Error);
            }

            return false;
        }

        private void OnConnection(IAsyncResult result)
        {
            var stream = (NamedPipeServerStream)result.AsyncState;
            try
            {
                stream.EndWaitForConnection(result);
                // A callback from a stream that Disconnect has since replaced or closed is
                // ignored.
                if (stream != _stream || !stream.IsConnected) return;

                ReportEvent(Resources.ClientConnected);
                OnConnected();
                ReadAsync(CancellationTokenSource.Token, ProcessData);
            }
            catch (Exception e)
            {
                // The stream was closed before a client came.
                if (stream == _stream)
                {
                    ReportEvent(e.Message, null, NamedPipeEventDirection.None, NamedPipeEventIcon.Error);
                }
            }
        }

        /// <summary>
        /// Asks the client to connect again after <paramref name="waitTime"/> milliseconds, then closes this end.
        /// </summary>
        public void Reconnect(int waitTime)
        {
            // The wait time is sent only if the command went through, but this end is closed
            // either way.
            if (Write(NamedPipeGlobalCommands.Reconnect) > 0)
            {
                Write(waitTime.ToString(CultureInfo.InvariantCulture));
                ReportEvent(NamedPipeGlobalCommands.Reconnect, waitTime.ToString(CultureInfo.InvariantCulture),
                    NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Normal);
            }
            Disconnect(false);
        }

        public override void Disconnect(bool sendNotification = true)
        {
            // A cancelled token source marks this end as already disconnected, so repeated calls
            // do nothing.
            if (CancellationTokenSource == null || CancellationTokenSource.IsCancellationRequested) return;
            if (sendNotification && _stream != null && _stream.IsConnected)
            {
                try
                {
                    NamedPipeIO.Write(_stream, NamedPipeGlobalCommands.Disconnect);
                    ReportEvent(NamedPipeGlobalCommands.Disconnect, null, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Normal);
                }
                catch (Exception e)
                {
                    ReportEvent(NamedPipeGlobalCommands.Disconnect, e.Message, NamedPipeEventDirection.Transmit,
                        NamedPipeEventIcon.Error);
                }
            }
            // Reading is cancelled before the stream is closed.
            CancellationTokenSource.Cancel();
            bool wasConnected = false;
            try
            {
                NamedPipeServerStream stream = _stream;
                // _stream is cleared before closing, so a pending OnConnection for this stream
                // sees it as stale and stays quiet.
                _stream = null;
                if (stream != null && stream.IsConnected)
                {
                    wasConnected = true;
                    stream.Disconnect();
                }
                stream?.Close();
                stream?.Dispose();
                ReportEvent(Resources.ClosedAndDisposedServerPipeStream);
            }
            catch (Exception)
            {
                // ignored
            }
            if (wasConnected) ReportEvent(Resources.ClientDisconnected);
            // The base raises Disconnected, after the stream is gone.
            base.Disconnect(sendNotification);
        }
    }
}
