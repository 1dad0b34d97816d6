/*
 * Enumerates four event log categories, numbered 0 to 3 in declaration order.
 */
namespace Quaneren.MaterialLibrary.Server
{
    public enum EventLogType
    {
        Changes,
        Communications,
        Operations,
        Errors
    }
}
