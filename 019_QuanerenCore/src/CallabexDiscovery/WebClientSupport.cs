/*
 * Adds a WebClient extension method that sets its Content-Type header to binary/octet-stream.
 */
namespace Quaneren.Core.CallabexDiscovery
{
    internal static class WebClientSupport
    {
        public static void SetBinaryFileType(this System.Net.WebClient client)
        {
            client.Headers.Add("Content-Type", "binary/octet-stream");
        }
    }

}
