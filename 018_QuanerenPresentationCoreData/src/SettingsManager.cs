/*
 * Static hub of application-wide events for settings, layouts, plotters and the toolbox. Each
 * On... method raises its event with a null sender and empty arguments. Nothing happens when no
 * handler is attached.
 */
using System;

namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Raises application-wide notifications about settings and layout changes.
    /// </summary>
    public static class SettingsManager
    {
        public static event EventHandler PatternSmithSettingsSaveRequested;

        public static void OnPatternSmithSettingsSaveRequested()
        {
            PatternSmithSettingsSaveRequested?.Invoke(null, EventArgs.Empty);
        }

        public static event EventHandler LayoutsSaveRequested;

        public static void OnLayoutsSaveRequested()
        {
            LayoutsSaveRequested?.Invoke(null, EventArgs.Empty);
        }

        public static event EventHandler PlottingOptionsChanged;

        public static event EventHandler SortingOptionsChanged;

        public static event EventHandler PlotPriorityChanged;

        public static event EventHandler AutoReplaceConfigurationChanged;

        public static event EventHandler CallabexDevicesChanged;

        /// <summary>
        /// Called when general application preferences changed.
        /// </summary>
        public static void OnApplicationPreferencesChanged()
        {
            // Raises the sorting, plot priority, auto-replace and device events in that order;
            // plotting options, layout, plotters and toolbox are left out. This class has no
            // separate raiser for these four events, so outside code can trigger them only here.
            // PriorityListFileSource and SortingOptionsFileSource, for example, clear their caches
            // on them.
            SortingOptionsChanged?.Invoke(null, EventArgs.Empty);
            PlotPriorityChanged?.Invoke(null, EventArgs.Empty);
            AutoReplaceConfigurationChanged?.Invoke(null, EventArgs.Empty);
            CallabexDevicesChanged?.Invoke(null, EventArgs.Empty);
        }

        public static event EventHandler PlottersChanged;
        public static void OnPlottersChanged()
        {
            PlottersChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void OnPlottingOptionsChanged()
        {
            PlottingOptionsChanged?.Invoke(null, EventArgs.Empty);
        }

        public static event EventHandler LayoutChanged;

        public static void OnApplicationLayoutChanged()
        {
            LayoutChanged?.Invoke(null, EventArgs.Empty);
        }

        public static event EventHandler ToolboxChanged;

        public static void OnApplicationToolboxChanged()
        {
            ToolboxChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
