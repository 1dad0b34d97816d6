using System;

namespace Quaneren.PatternSmith.Preferences.SettingsTransfer
{
    /// <summary>
    /// Indicates which settings will be attempted to be transferred from another device
    /// </summary>
    [Flags]
    public enum UpdatedSettings
    {
        /// <summary>
        /// The values are powers of two so they can be combined with bitwise OR. For example,
        /// PlottersCollection | PlottingSettings = 24. New members need the next unused bit, 256.
        /// </summary>
        None = 0,
        PatternSmithPreferences = 1,
        MaterialLibraryPreferences = 2,
        MaterialLibraryServerPreferences = 4,
        PlottersCollection = 8,
        PlottingSettings = 16,
        ToolPreferences = 32,
        DockingLayout = 64,
        VisionSystem = 128,
    }
}
