using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server;
using Xunit;

namespace Quaneren.Tests.MaterialLibrary
{
    public class ImportFinishedTests
    {
        /// <summary>
        /// The editor's readers of these answers, parsing each as the editor does (LibraryWindowContext).
        /// </summary>
        private class EditorSource
        {
            public readonly ConcurrentQueue<string> Read = new ConcurrentQueue<string>();
            public readonly ManualResetEventSlim DefaultGroupRead = new ManualResetEventSlim();

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult ReadImportFinished(NamedPipeBase pipe)
            {
                Read.Enqueue(nameof(ReadImportFinished));
                return NamedPipeApiMethodResult.None;
            }

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult ReadDefaultMaterialGroup(NamedPipeBase pipe)
            {
                var data = pipe.ReadString();
                Read.Enqueue(data);
                DefaultGroupRead.Set();
                return new NamedPipeApiMethodResult<string>(null, data);
            }
        }

        /// <summary>
        /// The finish is the bare method name: the editor reads no data after it, so the next
        /// answer on the pipe still parses. Payloads here are strings, because Mono cannot load
        /// the pipe data contracts (their change events name WPF types).
        /// </summary>
        [Fact]
        public void ImportFinishReachesTheEditorAndTheNextAnswerStillParses()
        {
            var information = new NamedPipeClientServerInformation(".", 1, "Tests", "QuanerenTests." + Guid.NewGuid().ToString("N"));
            var dispatcher = Dispatcher.CurrentDispatcher;

            var serverPipe = new NamedPipeServer(information);
            var clientApi = new MaterialLibraryClientApi(dispatcher, new object(), serverPipe);
            var connected = new ManualResetEventSlim();
            serverPipe.Connected += (s, e) => connected.Set();
            Assert.True(serverPipe.Start());

            var clientPipe = new NamedPipeClient(information);
            var editor = new EditorSource();
            var serverApi = new MaterialLibraryServerApi(dispatcher, editor, clientPipe, null);
            Assert.True(clientPipe.Start());
            Assert.True(connected.Wait(TimeSpan.FromSeconds(10)), "The server saw no client.");
            // What the handshake leaves the server: the editor's own method names.
            clientApi.SupportedApiMethods = serverApi.ApiMethods.Keys.ToList().AsReadOnly();

            // As the server's import handlers end a remote client's import.
            clientApi.ReadImportFinished();
            clientApi.ReadDefaultMaterialGroup("Root\\Fabrics");

            Assert.True(editor.DefaultGroupRead.Wait(TimeSpan.FromSeconds(10)), "The answers did not come back.");
            Assert.Equal(new[] { "ReadImportFinished", "Root\\Fabrics" }, editor.Read.ToArray());

            clientPipe.Disconnect();
            serverPipe.Disconnect(false);
            clientApi.Cleanup();
            serverApi.Cleanup();
        }
    }
}
