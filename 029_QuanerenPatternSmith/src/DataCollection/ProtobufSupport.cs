// Stand-in for the sending side of the data-collection service (an outside server). No production endpoint
// is known, so with no server address nothing is sent (NoServer); with an address (the test server setting,
// "localhost:5001" by default) the message bytes are posted to http://<address>/<message name> and the
// reply, if any, is read as a CollectionResult.
using System;
using System.IO;
using System.Net;
using Google.Protobuf;
using Quaneren.Plotting.Data;

namespace Quaneren.PatternSmith.DataCollection {
  public static class ProtobufSupport {
    public enum SendResult {
      Success,
      NoServer,
      Failed
    }

    public static SendResult SendSoftwareExceptionInfo(bool waitForResult, SoftwareException exception, out CollectionResult collectionResult, IWebProxy proxy, string serverUrl) {
      return Send(exception, nameof(SoftwareException), waitForResult, out collectionResult, proxy, serverUrl);
    }

    public static SendResult Send(IMessage message, string messageName, bool waitForResult, out CollectionResult collectionResult, IWebProxy proxy, string serverUrl) {
      collectionResult = null;
      if (string.IsNullOrWhiteSpace(serverUrl)) return SendResult.NoServer;

      try {
        var address = serverUrl.Contains("://") ? serverUrl : "http://" + serverUrl;
        var request = (HttpWebRequest)WebRequest.Create(address.TrimEnd('/') + "/" + messageName);
        request.Method = "POST";
        request.ContentType = "application/x-protobuf";
        if (proxy != null) request.Proxy = proxy;
        var bytes = message.ToByteArray();
        request.ContentLength = bytes.Length;
        using (var stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);

        using (var response = (HttpWebResponse)request.GetResponse()) {
          if (waitForResult) {
            using (var stream = response.GetResponseStream())
            using (var buffer = new MemoryStream()) {
              stream?.CopyTo(buffer);
              collectionResult = CollectionResult.Parser.ParseFrom(buffer.ToArray());
            }
          }
        }
        return SendResult.Success;
      }
      catch (Exception exception) when (exception is WebException || exception is IOException || exception is InvalidProtocolBufferException) {
        Quaneren.Core.Logging.Logger.LogException(exception);
        return SendResult.Failed;
      }
    }
  }
}
