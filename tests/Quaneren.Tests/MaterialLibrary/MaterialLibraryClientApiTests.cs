using System;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server;
using Xunit;

namespace Quaneren.Tests.MaterialLibrary
{
    public class MaterialLibraryClientApiTests
    {
        /// <summary>
        /// The server's API source (the server's main window context) as far as this test needs it:
        /// it keeps each request. The server answers on its dispatcher thread, which here is the
        /// test thread, because Mono's Dispatcher cannot queue the API processing methods.
        /// </summary>
        private class ServerSource
        {
            public string Handshake;
            public readonly ManualResetEventSlim HandshakeBegun = new ManualResetEventSlim();
            public readonly ManualResetEventSlim GroupsRequested = new ManualResetEventSlim();

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult BeginApiHandshake(NamedPipeBase pipe)
            {
                Handshake = pipe.ReadString();
                HandshakeBegun.Set();
                return new NamedPipeApiMethodResult<string>(null, Handshake);
            }

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult GetMaterialGroups(NamedPipeBase pipe)
            {
                GroupsRequested.Set();
                return NamedPipeApiMethodResult.None;
            }
        }

        /// <summary>
        /// An application's source object, reading the answers as the Editor does; Read keeps the
        /// import finishes and default groups in the order they came.
        /// </summary>
        private class ApplicationSource
        {
            public MaterialLibraryServerApi Api;
            public readonly System.Collections.Concurrent.ConcurrentQueue<string> Read = new System.Collections.Concurrent.ConcurrentQueue<string>();
            public string Groups;
            public string DefaultGroup;
            public readonly ManualResetEventSlim HandshakeFinished = new ManualResetEventSlim();
            public readonly ManualResetEventSlim DefaultGroupRead = new ManualResetEventSlim();

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult FinishApiHandshake(NamedPipeBase pipe)
            {
                var data = pipe.ReadString();
                Api.SupportedApiMethods = data.Split('\n').ToList().AsReadOnly();
                HandshakeFinished.Set();
                return new NamedPipeApiMethodResult<string>(null, data);
            }

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult ReadMaterialGroups(NamedPipeBase pipe)
            {
                Groups = pipe.ReadString();
                return new NamedPipeApiMethodResult<string>(null, Groups);
            }

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult ReadImportFinished(NamedPipeBase pipe)
            {
                Read.Enqueue(nameof(ReadImportFinished));
                return NamedPipeApiMethodResult.None;
            }

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult ReadDefaultMaterialGroup(NamedPipeBase pipe)
            {
                DefaultGroup = pipe.ReadString();
                Read.Enqueue(DefaultGroup);
                DefaultGroupRead.Set();
                return new NamedPipeApiMethodResult<string>(null, DefaultGroup);
            }
        }

        [Fact]
        public void HandshakeAndGroupRequestAnsweredByTheServersClientApi()
        {
            var information = new NamedPipeClientServerInformation(".", 1, "Tests", "QuanerenTests." + Guid.NewGuid().ToString("N"));
            var dispatcher = Dispatcher.CurrentDispatcher;

            var serverPipe = new NamedPipeServer(information);
            var server = new ServerSource();
            var clientApi = new MaterialLibraryClientApi(dispatcher, server, serverPipe);
            var connected = new ManualResetEventSlim();
            serverPipe.Connected += (s, e) => connected.Set();
            Assert.True(serverPipe.Start());

            var clientPipe = new NamedPipeClient(information);
            var received = new System.Collections.Concurrent.ConcurrentQueue<string>();
            clientPipe.DataReceived += (s, e) => received.Enqueue(e.Data);
            var application = new ApplicationSource();
            var serverApi = new MaterialLibraryServerApi(dispatcher, application, clientPipe, null);
            application.Api = serverApi;
            Assert.True(clientPipe.Start());
            Assert.True(connected.Wait(TimeSpan.FromSeconds(10)), "The server saw no client.");

            Assert.True(serverApi.BeginApiHandshake());
            Assert.True(server.HandshakeBegun.Wait(TimeSpan.FromSeconds(10)), "The handshake did not reach the server.");
            // As the server's ContinueApiHandshake: the version checks, the method names are kept.
            var lines = server.Handshake.Split('\n');
            Assert.False(MaterialLibraryApi.ValidateVersion(lines).IsVersion2Higher);
            clientApi.SupportedApiMethods = lines.Where(s => !s.Contains(MaterialLibraryApi.PropertySeparator)).ToList().AsReadOnly();
            clientApi.FinishApiHandshake();

            Assert.True(application.HandshakeFinished.Wait(TimeSpan.FromSeconds(10)), "The handshake was not finished.");
            Assert.Equal(new[] { "BeginApiHandshake", "GetMaterialGroups" }, serverApi.SupportedApiMethods.OrderBy(s => s, StringComparer.Ordinal));

            Assert.True(serverApi.GetMaterialGroups());
            Assert.True(server.GroupsRequested.Wait(TimeSpan.FromSeconds(10)), "The request did not reach the server.");
            clientApi.ReadMaterialGroups("0\tFabrics\n1\tCotton");
            // The application did not name this method in its handshake, so it is not sent.
            clientApi.ReadEnableRenamingGroup("Root\\Fabrics");
            clientApi.ReadDefaultMaterialGroup("Root\\Fabrics");

            Assert.True(application.DefaultGroupRead.Wait(TimeSpan.FromSeconds(10)), "The answer did not come back.");
            Assert.Equal("0\tFabrics\n1\tCotton", application.Groups);
            Assert.Equal("Root\\Fabrics", application.DefaultGroup);
            Assert.DoesNotContain("ReadEnableRenamingGroup", received);
            Assert.Contains("ReadMaterialGroups", received);

            clientPipe.Disconnect();
            serverPipe.Disconnect(false);
            clientApi.Cleanup();
            serverApi.Cleanup();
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
            var editor = new ApplicationSource();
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
