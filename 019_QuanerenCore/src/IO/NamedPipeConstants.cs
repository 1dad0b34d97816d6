/*
 * Default pipe connection timeout: 1000 ms, which is one second.
 */
namespace Quaneren.Core.IO
{
    public static class NamedPipeConstants
    {
        public const int DefaultConnectionTimeoutInMilliseconds = 1000;
    }
}
