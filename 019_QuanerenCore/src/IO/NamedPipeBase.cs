using System;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// One end of a named pipe connection. Messages are length-prefixed (see <see cref="NamedPipeIO"/>);
    /// the global commands Ping, Disconnect and Reconnect are handled here and everything else is
    /// raised as <see cref="DataReceived"/>, on the reading thread.
    /// </summary>
    public abstract class NamedPipeBase
    {
        protected NamedPipeBase(NamedPipeClientServerInformation clientServerInformation)
        {
            ClientServerInformation = clientServerInformation ?? throw new ArgumentNullException(nameof(clientServerInformation));
        }

        public NamedPipeClientServerInformation ClientServerInformation { get; }

        public string PipeName => ClientServerInformation.ApplicationPipeName;

        /// <summary>
        /// A new value for every instance, so each reconnection gets a different one.
        /// </summary>
        public Guid ConnectionGuid { get; } = Guid.NewGuid();

        public abstract PipeStream Stream { get; }

        protected CancellationTokenSource CancellationTokenSource { get; set; }

        public event EventHandler<NamedPipeDataEventArgs> Connected;
        public event EventHandler<NamedPipeDataEventArgs> DataReceived;
        public event EventHandler<NamedPipeDataEventArgs> Pinged;
        public event EventHandler<NamedPipeDataEventArgs> DisconnectionRequested;
        public event EventHandler<NamedPipeReconnectionEventArgs> ReconnectionRequested;
        public event EventHandler<NamedPipeDataEventArgs> ConnectionBroken;
        public event EventHandler<NamedPipeDataEventArgs> Disconnected;
        public event EventHandler<NamedPipeEventArgs> EventReported;

        public abstract bool Start();

        public virtual void Disconnect(bool sendNotification = true)
        {
            // Here Disconnect only raises Disconnected; closing the stream is left to the derived
            // classes.
            Disconnected?.Invoke(this, new NamedPipeDataEventArgs(null));
        }

        public void ReportEvent(string message, string data = null,
            NamedPipeEventDirection direction = NamedPipeEventDirection.None,
            NamedPipeEventIcon icon = NamedPipeEventIcon.Normal)
        {
            EventReported?.Invoke(this, new NamedPipeEventArgs(PipeName, message, data, direction, icon));
        }

        protected void OnConnected()
        {
            Connected?.Invoke(this, new NamedPipeDataEventArgs(null));
        }

        protected void OnConnectionBroken(Exception exception)
        {
            // exception must not be null.
            ReportEvent(exception.Message, null, NamedPipeEventDirection.None, NamedPipeEventIcon.Error);
            ConnectionBroken?.Invoke(this, new NamedPipeDataEventArgs(exception.Message));
        }

        /// <summary>
        /// Starts reading messages from <see cref="Stream"/>; returns null when reading cannot start.
        /// </summary>
        protected Task ReadAsync(CancellationToken cancellationToken, Action<string> processAction)
        {
            try
            {
                // Only exceptions thrown while reading is being started are caught here; failures
                // carried by the returned task are not.
                return NamedPipeIO.ReadAsync(Stream, cancellationToken, processAction);
            }
            catch (Exception e)
            {
                OnConnectionBroken(e);
                return null;
            }
        }

        protected void ProcessData(string data)
        {
            // Commands match only exactly, since string cases compare ordinally and
            // case-sensitively. A null message goes to DataReceived.
            switch (data)
            {
                case NamedPipeGlobalCommands.Ping:
                    Pinged?.Invoke(this, new NamedPipeDataEventArgs(data));
                    break;
                case NamedPipeGlobalCommands.Disconnect:
                    ReportEvent(data, null, NamedPipeEventDirection.Receive, NamedPipeEventIcon.Normal);
                    DisconnectionRequested?.Invoke(this, new NamedPipeDataEventArgs(data));
                    break;
                case NamedPipeGlobalCommands.Reconnect:
                    // After Reconnect, the wait time is expected as the very next message. It is
                    // read here, on the reading thread, before reading goes on;
                    // NamedPipeServer.Reconnect sends the two messages in that order.
                    string waitTimeText = ReadString();
                    ReportEvent(data, waitTimeText, NamedPipeEventDirection.Receive, NamedPipeEventIcon.Normal);
                    // Missing or unreadable text leaves waitTime at 0.
                    int.TryParse(waitTimeText, NumberStyles.Integer, CultureInfo.InvariantCulture, out int waitTime);
                    ReconnectionRequested?.Invoke(this, new NamedPipeReconnectionEventArgs(PipeName, waitTime));
                    // No Disconnect notice is sent back, since the other end asked for this.
                    Disconnect(false);
                    break;
                default:
                    DataReceived?.Invoke(this, new NamedPipeDataEventArgs(data));
                    break;
            }
        }

        public string ReadString()
        {
            return NamedPipeIO.ReadString(Stream);
        }

        public T ReadBytesAndDeserialize<T>()
        {
            return NamedPipeSerializableData.Deserialize<T>(this, NamedPipeIO.ReadBytes(Stream));
        }

        private static byte[] GetBytes(NamedPipeSerializableData data)
        {
            data.Serialize(out XmlWriter writer, out MemoryStream stream);
            using (writer)
            using (stream)
            {
                return stream.ToArray();
            }
        }

        public int Write(string text)
        {
            try
            {
                // Returns 0 when the write fails, and callers take a value above 0 to mean it was
                // sent.
                return NamedPipeIO.Write(Stream, text);
            }
            catch (Exception e)
            {
                OnConnectionBroken(e);
                return 0;
            }
        }

        public int Write(NamedPipeSerializableData data)
        {
            try
            {
                return NamedPipeIO.Write(Stream, GetBytes(data));
            }
            catch (Exception e)
            {
                OnConnectionBroken(e);
                return 0;
            }
        }

        /// <summary>
        /// Returns null when the write cannot be made (the connection is then reported broken).
        /// </summary>
        public Task WriteAsync(string text)
        {
            try
            {
                return NamedPipeIO.WriteAsync(Stream, text);
            }
            catch (Exception e)
            {
                OnConnectionBroken(e);
                return null;
            }
        }

        public Task WriteAsync(NamedPipeSerializableData data)
        {
            try
            {
                return NamedPipeIO.WriteAsync(Stream, GetBytes(data));
            }
            catch (Exception e)
            {
                OnConnectionBroken(e);
                return null;
            }
        }
    }
}
