// Stand-in for the Scapos nesting engine wrapper ScaposInterop (no registry serves it). The engine needs a
// CodeMeter dongle holding a Scapos licence; there is none here, so the stand-in reports no dongle and
// Run refuses through its error callback instead of nesting.
using System;
using System.Collections.Generic;
using Quaneren.Nesting.Scapos;

/// <summary>The engine's entry points, as Quaneren.Nesting and PatternSmith call them.</summary>
public static class ScaposInterop
{
    /// <summary>What the engine reports when no dongle can be found.</summary>
    private const int NoDongle = -1;
    /// <summary>Run's code when the engine cannot be used (Quaneren.Nesting.AutoNest.Result.Unavailable).</summary>
    private const int Unavailable = 3;

    private static int _running;

    public static bool IsAutoNesterRunning => _running > 0;

    /// <summary>The version of the Scapos licence on the dongle; there is no dongle here.</summary>
    public static int GetScaposDongleVersion()
    {
        return NoDongle;
    }

    public static class AutoNester
    {
        /// <summary>
        /// Nests the patterns around the obstructions inside the bounding box, reporting errors and
        /// solutions through the callbacks. Without a licensed dongle it reports the error and
        /// returns Unavailable without nesting.
        /// </summary>
        public static int Run(int scaposVersion,
                              List<PatternParameters> patterns,
                              List<ObstructionParameters> obstructions,
                              int nestCount,
                              List<Point> boundingBox,
                              double spacing,
                              Point stripeRepeat,
                              Point stripeOffset,
                              bool enablePlacementGroups,
                              int markerCombinationMode,
                              double runtimeMinutes,
                              string logPath,
                              Func<string, int> errorCallback,
                              Action<ManagedProjectSolution> resultCallback)
        {
            System.Threading.Interlocked.Increment(ref _running);
            try
            {
                errorCallback?.Invoke("No CodeMeter dongle with a Scapos licence was found.");
                return Unavailable;
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref _running);
            }
        }

        /// <summary>Stops a running nest; nothing runs without a dongle.</summary>
        public static void Cancel()
        {
        }
    }
}
