using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Xunit;

namespace Quaneren.Tests.CommonUI
{
    public class MaterialLibraryServerApiTests
    {
        /// <summary>
        /// Stands in for MaterialLibrary.Server on the application's server pipe: checks the
        /// handshake's version as the server does and answers with the names of its methods, and
        /// answers each template request with one template, holding the answers until two requests
        /// wait. Mono's Dispatcher cannot queue the API processing methods, so the answers are
        /// written from the API methods themselves.
        /// </summary>
        private class LibraryServer
        {
            public string Handshake;
            public readonly List<string> Requests = new List<string>();

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult BeginApiHandshake(NamedPipeBase pipe)
            {
                Handshake = pipe.ReadString();
                var version = MaterialLibraryApi.ValidateVersion(Handshake.Split('\n'));
                if (!version.IsVersion1Higher && !version.IsVersion2Higher)
                {
                    pipe.Write("FinishApiHandshake");
                    pipe.Write("GetMaterialTemplates\nGetMaterialGroups");
                }
                return new NamedPipeApiMethodResult<string>(null, Handshake);
            }

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult GetMaterialTemplates(NamedPipeBase pipe)
            {
                var materialIds = pipe.ReadString();
                Requests.Add(materialIds);
                if (Requests.Count == 2)
                {
                    foreach (var request in Requests)
                    {
                        pipe.Write("ReadMaterialTemplate");
                        pipe.Write("Template " + request);
                    }
                }
                return new NamedPipeApiMethodResult<string>(null, materialIds);
            }
        }

        private class ServerSide : NamedPipeApiBase
        {
            public ServerSide(Dispatcher dispatcher, object apiMethodSource, NamedPipeBase pipe)
                : base(dispatcher, apiMethodSource, pipe, null)
            {
            }
        }

        /// <summary>
        /// The application side, as the applications join the API: the handshake's answer becomes
        /// the supported methods, and each template that arrives goes to the functions waiting on
        /// GetMaterialTemplates.
        /// </summary>
        private class Application
        {
            public MaterialLibraryServerApi Api;
            public readonly ManualResetEventSlim HandshakeFinished = new ManualResetEventSlim();
            public readonly CountdownEvent TemplatesRead = new CountdownEvent(2);

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult FinishApiHandshake(NamedPipeBase pipe)
            {
                var data = pipe.ReadString();
                Api.SupportedApiMethods = data.Split('\n').ToList().AsReadOnly();
                HandshakeFinished.Set();
                return new NamedPipeApiMethodResult<string>(null, data);
            }

            [NamedPipeApiMethod]
            private NamedPipeApiMethodResult ReadMaterialTemplate(NamedPipeBase pipe)
            {
                var data = pipe.ReadString();
                Api.ProcessFunctions("GetMaterialTemplates", data);
                TemplatesRead.Signal();
                return new NamedPipeApiMethodResult<string>(null, data);
            }
        }

        [Fact]
        public void HandshakeThenRequestsAnsweredThroughTheirOwnFunctions()
        {
            var information = new NamedPipeClientServerInformation(".", 1, "Tests", "QuanerenTests." + Guid.NewGuid().ToString("N"));
            // The test thread is the dispatcher's thread, which the API's writes with data require.
            var dispatcher = Dispatcher.CurrentDispatcher;

            var serverPipe = new NamedPipeServer(information);
            var server = new LibraryServer();
            var serverSide = new ServerSide(dispatcher, server, serverPipe);
            var connected = new ManualResetEventSlim();
            serverPipe.Connected += (s, e) => connected.Set();
            Assert.True(serverPipe.Start());

            var clientPipe = new NamedPipeClient(information);
            var application = new Application();
            var api = new MaterialLibraryServerApi(dispatcher, application, clientPipe, null);
            application.Api = api;
            Assert.True(clientPipe.Start());
            Assert.True(connected.Wait(TimeSpan.FromSeconds(10)), "The server saw no client.");

            Assert.True(api.BeginApiHandshake());
            Assert.True(application.HandshakeFinished.Wait(TimeSpan.FromSeconds(10)), "The handshake was not finished.");
            // The version first, then the names of the application's API methods.
            var lines = server.Handshake.Split('\n');
            Assert.Equal("Version:2", lines[0]);
            Assert.Equal(new[] { "FinishApiHandshake", "ReadMaterialTemplate" }, lines.Skip(1).OrderBy(s => s, StringComparer.Ordinal));

            // A method the server did not name is not sent.
            Assert.False(api.ResetLibrary());

            var answers = new List<(object LocalData, object Data)>();
            Func<object, object, bool> function = (localData, data) =>
            {
                lock (answers)
                {
                    answers.Add((localData, data));
                }
                return true;
            };
            Assert.True(api.GetMaterialTemplates("A", this, function, "first"));
            Assert.True(api.GetMaterialTemplates("B", this, function, "second"));
            Assert.True(application.TemplatesRead.Wait(TimeSpan.FromSeconds(10)), "The templates did not come back.");

            Assert.Equal(new[] { "A", "B" }, server.Requests);
            Assert.Equal(new (object, object)[] { ("first", "Template A"), ("second", "Template B") }, answers);
            // Each function is done with its answer.
            Assert.False(api.ProcessFunctions("GetMaterialTemplates", "Template C"));

            clientPipe.Disconnect();
            serverPipe.Disconnect(false);
            serverSide.Cleanup();
            api.Cleanup();
        }

        [Fact]
        public void RequestThatCannotBeWrittenLeavesNoFunctionWaiting()
        {
            var information = new NamedPipeClientServerInformation(".", 1, "Tests", "QuanerenTests." + Guid.NewGuid().ToString("N"));
            var api = new MaterialLibraryServerApi(Dispatcher.CurrentDispatcher, new object(), new NamedPipeClient(information), null);
            var called = false;

            Assert.False(api.GetRootMaterialGroup(this, (l, d) => called = true, null));

            Assert.False(api.ProcessFunctions("GetRootMaterialGroup", "Root"));
            Assert.False(called);
        }
    }
}
