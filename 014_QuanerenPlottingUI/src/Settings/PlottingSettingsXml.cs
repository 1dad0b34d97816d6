/*
 * Holds the element names of the plotting settings for file version 1. Each is an XName made from
 * a literal string, so the stored name does not change when a field is renamed, only when the
 * string is. The names have no namespace. One of them, PickupSettings, names the element of a
 * nested settings object whose own child names come from PickupSettingsXml.
 */
using System.Xml.Linq;

namespace Quaneren.Plotting.UI.Settings
{
    /// <summary>
    /// Element names of the plotting settings per file version; renaming one breaks reading of
    /// files already saved under that version.
    /// </summary>
    public static class PlottingSettingsXml
    {
        /// <summary>
        /// Names are grouped by file version; names for a later version belong in a class of their
        /// own beside V0001, so that the version 1 names stay as they were saved.
        /// </summary>
        public static class Constants
        {
            /**************************
             * DocumentFile File Version 1
             **************************/
            public static class V0001
            {
                /// <summary>
                /// XName.Get with one argument gives a name in no namespace; it matches only
                /// elements that have no namespace either.
                /// </summary>
                public static readonly XName IsPlacementGroupsVisible = XName.Get("IsPlacementGroupsVisible");
                public static readonly XName ProjectedPerimeterScaling = XName.Get("ProjectedPerimeterScaling");
                public static readonly XName RecutAllIncompleteCopiesAfterFailedPlot = XName.Get("RecutAllIncompleteCopiesAfterFailedPlot");
                public static readonly XName AutoscrollPlottingView = XName.Get("AutoscrollPlottingView");
                public static readonly XName PlottingViewMode = XName.Get("PlottingViewMode");
                public static readonly XName ShowRemoveRecutNestWarning = XName.Get("ShowRemoveRecutNestWarning");
                public static readonly XName RemoveRecutNest = XName.Get("RemoveRecutNest");
                public static readonly XName CustomData = XName.Get("CustomData");
                public static readonly XName PlottingViewCanvasStatisticsSettings = XName.Get("PlottingViewCanvasStatisticsSettings");
                public static readonly XName PickupViewCanvasStatisticsSettings = XName.Get("PickupViewCanvasStatisticsSettings");
                /// <summary>
                /// This name and the PickupSettings class share a spelling, but the string is
                /// written out, so renaming the class leaves the stored name unchanged.
                /// </summary>
                public static readonly XName PickupSettings = XName.Get("PickupSettings");
                public static readonly XName ShowPostPlotDialog = XName.Get("ShowPostPlotDialog");
                public static readonly XName ShowPlotLog = XName.Get("ShowPlotLog");
                public static readonly XName CheckForEntitiesTooShortForUndercut = XName.Get("CheckForEntitiesTooShortForUndercut");
                public static readonly XName ShowTimeToPlot = XName.Get("ShowTimeToPlot");
                public static readonly XName SelectedLabelTemplate = XName.Get("SelectedLabelTemplate");
                public static readonly XName LastLabelConveyDelay = XName.Get("LastLabelConveyDelay");
                public static readonly XName DropGripperWhenPlottingVerticalLines = XName.Get("DropGripperWhenPlottingVerticalLines");
                public static readonly XName SelectedPrinterNozzleRow = XName.Get("SelectedPrinterNozzleRow");
            }
        }
    }
}
