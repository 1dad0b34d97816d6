/*
 * Profiling hooks with empty bodies. Because of Conditional("DEBUG"), calls to them are dropped
 * when DEBUG is undefined.
 */
using System.Diagnostics;

namespace Quaneren.Core.Profiling;

public static class Timer
{
    [Conditional("DEBUG")]
    public static void Start( string header )
    {
    }

    [Conditional("DEBUG")]
    public static void Stop( string header )
    {
    }

    [Conditional("DEBUG")]
    public static void Restart( string header )
    {
    }
}
