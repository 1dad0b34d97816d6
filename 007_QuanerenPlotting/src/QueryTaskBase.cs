/*
 * Base for plotter query tasks: it holds the channel, a replaceable cancellation source, a timeout
 * and the last recorded failure, and supplies the shared byte-level I/O. ReadMessage gathers ASCII
 * chunks until the stream reports no pending data, SendCommand writes one CRLF-terminated ASCII
 * line, and LogDebugMessage forwards to the logger under the subclass's LogTag.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Logging;
using Quaneren.Plotting.Info;

namespace Quaneren.Plotting
{
    //General query task for communication with the plotter
    //Uses a TCP/IP NetworkStream for communications
    public abstract class QueryTaskBase
    {
        protected abstract String LogTag { get; }

        protected QueryTaskBase(ChannelInfo channelInfo)
        {
            ChannelInfo = channelInfo;
        }

        protected QueryTaskBase()
        {
        }

        /// <summary>
        /// Settable so a caller can share one source across tasks; ReadMessage reads Token afresh
        /// on each call.
        /// </summary>
        public CancellationTokenSource CancelToken { get; set; } = new CancellationTokenSource();
        protected ChannelInfo ChannelInfo { get; }

        /// <summary>
        /// Milliseconds; QueryTask also uses it as the stream read timeout, and ReadMessage sleeps
        /// half of it (350 ms by default).
        /// </summary>
        public virtual int Timeout { get { return 700; } }

        protected virtual bool LogMessages { get { return true; } }
        protected virtual bool IgnoreReadMessageException { get { return false; } }

        public Exception OperationException { get; protected set; }

        //Reads a message from plotter, or returns null if the operation was cancelled
        protected string ReadMessage(NetworkStream stream, bool sleepIfNoData)
        {
            var currCancelToken = CancelToken.Token;
            string message = "";
            var data = new byte[8192];
            do
            {
                if (currCancelToken.IsCancellationRequested) return null;
                try
                {
                    // A zero-byte read, as on a closed connection, appends nothing and leaves
                    // DataAvailable false, so the loop ends.
                    int bytes = stream.Read(data, 0, data.Length);
                    message += Encoding.ASCII.GetString(data, 0, bytes);
                }
                catch
                {
                    // When exceptions are ignored, the partial text read so far is returned.
                    if (!IgnoreReadMessageException) 
                        throw;
                }
                // Gives the device time to send more before the DataAvailable check ends the loop.
                if (sleepIfNoData && !stream.DataAvailable)
                    Thread.Sleep(Timeout / 2);
            } while (stream.DataAvailable);
            return message;
        }


        //Sends a command to the receiver
        protected virtual void SendCommand(NetworkStream stream, string command)
        {
            byte[] data = Encoding.ASCII.GetBytes(command + "\r\n");
            stream.Write(data, 0, data.Length);
        }

        //Logs message to all listeners and memory if logging is enabled
        protected void LogDebugMessage(string message)
        {
            if (LogMessages)
                Logger.LogDebugMessage(LogTag, message);
        }
    }
}
