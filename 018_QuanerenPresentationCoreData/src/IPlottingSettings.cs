/*
 * Plotting preferences that combine label-printing and plotting-command settings with view, recut,
 * post-plot dialog, custom data and pickup options. Reset puts them back to their defaults.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.CustomData;
using Quaneren.Core.Plotting.LabelPrinting;

namespace Quaneren.Presentation.Core.Data
{
    public interface IPlottingSettings : ILabelPrintingSettings, IPlottingCommandSettings
    {
        /// <summary>
        /// Back-reference to the settings source that owns these plotting settings.
        /// </summary>
        IPresentationSettingsSource SettingsSource { get; set; }

        bool IsPlacementGroupsVisible { get; set; }

        float ProjectedPerimeterScaling { get; set; }

        bool RecutAllIncompleteCopiesAfterFailedPlot { get; set; }

        bool AutoScrollPlottingView { get; set; }

        /// <summary>
        /// Zoomable fits the plot into the view; Scrollable allows panning and zooming.
        /// </summary>
        PlottingViewMode PlottingViewMode { get; set; }

        bool ShowRemoveRecutNestWarning { get; set; }

        bool RemoveRecutNest { get; set; }

        List<CustomDataTemplate> CustomData { get; set; }

        bool ShowPostPlotDialog { get; set; }

        bool ShowPlotLog { get; set; }

        bool CheckForEntitiesTooShortForUndercut { get; set; }

        bool ShowTimeToPlot { get; set; }

        /// <summary>
        /// Exposed read-only, so the pickup settings object cannot be swapped through this
        /// interface.
        /// </summary>
        IPickupSettings PickupSettings { get; }

        /// <summary>
        /// Reset any user changes to default values.
        /// </summary>
        /// <remarks>
        /// Useful when moving between different projects.
        /// </remarks>
        void Reset();
    }
}
