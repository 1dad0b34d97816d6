/*
 * Bundles the owner window, settings source, plotter manager, data sources service and tool order
 * into one read-only object that is handed over when the plot option dialog is opened.
 */
using Quaneren.PatternSmith.Plotting;
using Quaneren.Presentation.Core.Data;

using System.Windows;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting
{
    /// <summary>
    /// Object that holds the parameters for opening the plot option dialog.
    /// </summary>
    public class PlotOptionParameters
    {
        /// <summary>
        /// Stores each argument exactly as given, with no null checks, so a null argument stays
        /// null in the matching property.
        /// </summary>
        public PlotOptionParameters(Window ownerWindow, IPresentationSettingsSource settingsSource, PlotterManager plotManager, DataSourcesService sourcesService, PatternSmith.ToolPriority.ToolOrder toolOrder)
        {
            OwnerWindow = ownerWindow;
            SettingsSource = settingsSource;
            PlotManager = plotManager;
            SourcesService = sourcesService;
            ToolOrder = toolOrder;
        }

        public IPresentationSettingsSource SettingsSource { get; }

        public Window OwnerWindow { get; }

        public PlotterManager PlotManager { get; }

        public DataSourcesService SourcesService { get; }

        public ToolPriority.ToolOrder ToolOrder { get; }
    }
}
