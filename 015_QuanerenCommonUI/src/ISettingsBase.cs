/*
 * Extends the core settings contract with main-window size, position and maximized state, plus a
 * read-only UI culture.
 */
using System.Windows;

namespace Quaneren.Common.UI
{
    public interface ISettingsBase : Quaneren.Core.ISettingsBase
    {
        // Main Window
        Size MainWindowSize { get; set; }
        Point MainWindowLocation { get; set; }
        bool MainWindowMaximized { get; set; }
        string UiCulture { get; }
    }
}
