/*
 * Runs a named pipe server and client in one process and checks that API calls, reconnection
 * requests and framed strings travel between them. Each side pairs a pipe with a StatusApi bound
 * to a source object whose [NamedPipeApiMethod] methods receive incoming calls. A client request
 * reaches StatusServer.RequestStatus, which writes ReadStatus back so that StatusClient.ReadStatus
 * gets the greeting. API writes go through one shared dispatcher thread, and every cross-thread
 * step is awaited on a ManualResetEventSlim with a ten-second limit, so a lost message fails the
 * test instead of hanging it. The last tests check NamedPipeIO framing on memory streams, with no
 * pipe.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Quaneren.Core.IO;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class NamedPipeTests
    {
        /// <summary>
        /// One dispatcher thread for the run: Mono's Dispatcher.Run can be entered once per process.
        /// </summary>
        private static readonly Lazy<Dispatcher> SharedDispatcher = new Lazy<Dispatcher>(() =>
        {
            // The creating thread blocks on ready until the new thread has captured its own
            // CurrentDispatcher. Without that wait, the Lazy could return the dispatcher variable
            // while it is still null.
            var ready = new ManualResetEventSlim();
            Dispatcher dispatcher = null;
            var thread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                // Run pumps this background thread's queue for the rest of the process and does
                // not return. Because the thread is a background thread, it does not keep the test
                // run alive.
                Dispatcher.Run();
            }) { IsBackground = true };
            thread.Start();
            ready.Wait();
            return dispatcher;
        });

        /// <summary>
        /// Every test in the class shares this one dispatcher, since the Lazy creates it only on
        /// first use.
        /// </summary>
        private static Dispatcher TestDispatcher => SharedDispatcher.Value;

        /// <summary>
        /// The server side: answers RequestStatus with ReadStatus and a greeting. Under Mono the
        /// Dispatcher cannot queue the API processing methods, so the answer is written from the API
        /// method itself, and the DataContract payloads cannot be read (NamedPipeClientServerInformation
        /// is an ObservableObject, which names WPF types).
        /// </summary>
        private class StatusServer
        {
            /// <summary>
            /// Filled in by RequestStatus with the name the client sent, so the test can compare it
            /// afterwards.
            /// </summary>
            public string ClientName;

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult RequestStatus(NamedPipeBase pipe)
            {
                // After reading the client's name, the server writes the method name ReadStatus
                // followed by the greeting, which the client's ReadStatus reads as its argument.
                ClientName = pipe.ReadString();
                pipe.Write("ReadStatus");
                pipe.Write("Hello " + ClientName);
                return new NamedPipeApiMethodResult<string>(null, ClientName);
            }
        }

        /// <summary>
        /// The client side: keeps the greeting it is sent.
        /// </summary>
        private class StatusClient
        {
            /// <summary>
            /// Set once the greeting has been read. The test waits on it before checking Status.
            /// </summary>
            public readonly ManualResetEventSlim Received = new ManualResetEventSlim();
            public string Status;

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult ReadStatus(NamedPipeBase pipe)
            {
                Status = pipe.ReadString();
                Received.Set();
                return new NamedPipeApiMethodResult<string>(null, Status);
            }
        }

        /// <summary>
        /// Both ends use this same class. The base receives the dispatcher, the source object whose
        /// attributed methods answer incoming calls, the pipe and null.
        /// </summary>
        private class StatusApi : NamedPipeApiBase
        {
            public StatusApi(Dispatcher dispatcher, object apiMethodSource, NamedPipeBase pipe)
                : base(dispatcher, apiMethodSource, pipe, null)
            {
            }

            /// <summary>
            /// NoInlining keeps RequestStatus as its own stack frame while WriteApiMethod runs. The
            /// test relies on the name RequestStatus reaching the server's method of that name.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool RequestStatus(string name) => WriteApiMethod(name);
        }

        /// <summary>
        /// Fails when a write starts while the previous one is still running.
        /// </summary>
        private class OneWriteAtATimeStream : MemoryStream
        {
            /// <summary>
            /// _busy is 1 while a write is in progress. Interlocked.Exchange reads and sets it in
            /// one atomic step, so a second WriteAsync that starts before the first finishes sees 1
            /// and throws.
            /// </summary>
            private int _busy;

            public override async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                if (Interlocked.Exchange(ref _busy, 1) == 1)
                    throw new InvalidOperationException("overlapping write");
                // The delay keeps each write open for a while, so a caller that did not await the
                // previous write would overlap it and trip the check.
                await Task.Delay(20);
                Write(buffer, offset, count);
                Interlocked.Exchange(ref _busy, 0);
            }
        }

        /// <summary>
        /// Runs <paramref name="function"/> on the dispatcher thread (the overload Mono's Dispatcher has).
        /// </summary>
        private bool OnDispatcher(Func<bool> function)
        {
            // result is set on the dispatcher thread and read here only after done is signalled,
            // so the read sees the function's value.
            bool result = false;
            var done = new ManualResetEventSlim();
            TestDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                result = function();
                done.Set();
            }));
            // If the dispatcher stalls, the test fails after ten seconds instead of blocking.
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            return result;
        }

        [Fact]
        public void ClientRequestGetsTheServersAnswer()
        {
            // A fresh GUID in the pipe name keeps this test from connecting to a pipe left over
            // from another test or run.
            var information = new NamedPipeClientServerInformation(".", 1, "Tests", "QuanerenTests." + Guid.NewGuid().ToString("N"));

            var serverPipe = new NamedPipeServer(information);
            var server = new StatusServer();
            var serverApi = new StatusApi(TestDispatcher, server, serverPipe);
            var connected = new ManualResetEventSlim();
            var disconnectionRequested = new ManualResetEventSlim();
            serverPipe.Connected += (s, e) => connected.Set();
            serverPipe.DisconnectionRequested += (s, e) => disconnectionRequested.Set();
            // The handlers are attached before Start, so an early Connected or
            // DisconnectionRequested event is not missed.
            Assert.True(serverPipe.Start());

            var clientPipe = new NamedPipeClient(information);
            var client = new StatusClient();
            var clientApi = new StatusApi(TestDispatcher, client, clientPipe);
            Assert.True(clientPipe.Start());
            Assert.True(connected.Wait(TimeSpan.FromSeconds(10)), "The server saw no client.");

            // RequestStatus returns what WriteApiMethod returned for the write made on the
            // dispatcher thread, and that must be true.
            Assert.True(OnDispatcher(() => clientApi.RequestStatus("Workflow")));

            Assert.True(client.Received.Wait(TimeSpan.FromSeconds(10)), "No answer came back.");
            Assert.Equal("Workflow", server.ClientName);
            Assert.Equal("Hello Workflow", client.Status);

            // The client closes first, so the server is told through DisconnectionRequested. Only
            // then is the server end closed and both APIs cleaned up.
            clientPipe.Disconnect();
            Assert.True(disconnectionRequested.Wait(TimeSpan.FromSeconds(10)), "The server was not told of the disconnection.");
            serverPipe.Disconnect(false);
            serverApi.Cleanup();
            clientApi.Cleanup();
        }

        [Fact]
        public void ServerAskingToReconnectPassesTheWaitAndClosesTheClient()
        {
            var information = new NamedPipeClientServerInformation(".", 1, "Tests", "QuanerenTests." + Guid.NewGuid().ToString("N"));
            var serverPipe = new NamedPipeServer(information);
            var connected = new ManualResetEventSlim();
            serverPipe.Connected += (s, e) => connected.Set();
            Assert.True(serverPipe.Start());

            var clientPipe = new NamedPipeClient(information);
            int waitTime = 0;
            var reconnectionRequested = new ManualResetEventSlim();
            var disconnected = new ManualResetEventSlim();
            clientPipe.ReconnectionRequested += (s, e) =>
            {
                waitTime = e.WaitTime;
                reconnectionRequested.Set();
            };
            clientPipe.Disconnected += (s, e) => disconnected.Set();
            Assert.True(clientPipe.Start());
            Assert.True(connected.Wait(TimeSpan.FromSeconds(10)), "The server saw no client.");

            // The wait time of 2000 reaches the client unchanged in ReconnectionRequested's
            // WaitTime. The client then closes its end, which leaves both Stream properties null.
            serverPipe.Reconnect(2000);

            Assert.True(reconnectionRequested.Wait(TimeSpan.FromSeconds(10)), "The client was not asked to reconnect.");
            Assert.Equal(2000, waitTime);
            Assert.True(disconnected.Wait(TimeSpan.FromSeconds(10)), "The client kept its end open.");
            Assert.Null(clientPipe.Stream);
            Assert.Null(serverPipe.Stream);
        }

        [Fact]
        public void MessagesLongerThanOneTransmissionArriveWhole()
        {
            // The text has three characters more than MaximumTransmissionSize, so it cannot travel
            // in a single transmission.
            var text = new string('x', NamedPipeIO.MaximumTransmissionSize) + "end";
            using (var stream = new System.IO.MemoryStream())
            {
                // Write returns the four-byte length prefix plus two bytes per UTF-16 character.
                // For "Ping" that is 4 + 8 = 12.
                Assert.Equal(4 + text.Length * 2, NamedPipeIO.Write(stream, text));
                // An empty string is still written as a frame, and reading it back must not
                // consume the "Ping" frame that follows it.
                NamedPipeIO.Write(stream, "");
                NamedPipeIO.Write(stream, "Ping");
                stream.Position = 0;

                Assert.Equal(text, NamedPipeIO.ReadString(stream));
                Assert.Equal("", NamedPipeIO.ReadString(stream));
                Assert.Equal("Ping", NamedPipeIO.ReadString(stream));
            }
        }

        [Fact]
        public void WriteAsyncWritesTheLengthThenThePayloadInOrder()
        {
            var stream = new OneWriteAtATimeStream();

            // WriteAsync has to await the length write before it starts the payload write.
            // Otherwise OneWriteAtATimeStream throws.
            NamedPipeIO.WriteAsync(stream, "Ping").Wait();

            var bytes = stream.ToArray();
            // "Ping" is four UTF-16 characters, which is 8 bytes. The buffer therefore holds the
            // Int32 8, as BitConverter reads it, followed by those 8 bytes.
            Assert.Equal(4 + 8, bytes.Length);
            Assert.Equal(8, BitConverter.ToInt32(bytes, 0));
            Assert.Equal("Ping", System.Text.Encoding.Unicode.GetString(bytes, 4, 8));
        }

        [Fact]
        public void AChangeEventWithoutPipeInformationGivesAnEmptyComputerName()
        {
            // The event is built with no pipe information, yet GetElement still writes a
            // ComputerName element, with an empty value.
            var element = new NamedPipeChangeEvent(new NamedPipeEventMessageComponent[0], "image").GetElement();

            Assert.Equal(string.Empty, element.Element("ComputerName").Value);
        }
    }
}
