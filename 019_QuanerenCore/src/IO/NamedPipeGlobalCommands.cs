/*
 * Global pipe command strings. Each value is the same as its member name.
 */
namespace Quaneren.Core.IO
{
    public static class NamedPipeGlobalCommands
    {
        public const string Ping = "Ping";
        public const string Disconnect = "Disconnect";
        public const string Reconnect = "Reconnect";
    }
}
