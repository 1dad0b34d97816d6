/*
 * Holds a default window size that any code may set but only this assembly may read.
 */
using System.Windows;

namespace Quaneren.Common.UI
{
    public static class UiSettingsDataProvider
    {
        public static Size DefaultWindowSize { internal get; set; } = new Size(1680, 1050);
    }
}
