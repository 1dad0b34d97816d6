/*
 * Server connection states: Disconnected, Connecting, Connected and FailingConnection.
 */
namespace Quaneren.Core.IO
{
    public enum ServerConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        FailingConnection
    }
}
