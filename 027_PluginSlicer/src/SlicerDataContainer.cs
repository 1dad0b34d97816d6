/*
 * Bundles the slicer settings, dialog settings, per-layer tool references and tool collection
 * source into one object. The constructor sets them once and the get-only properties expose them;
 * SlicerDialog passes the bundle to the SlicerWindowContext and reads Settings to set up the
 * window.
 */
using Quaneren.Common.UI.Plugins;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Plugin.Slicer.Settings;
using System.Collections.ObjectModel;

namespace Plugin.Slicer {
    public class SlicerDataContainer {

        /// <summary>
        /// Each argument is stored as given, with no null checks.
        /// </summary>
        public SlicerDataContainer(SlicerSettings settings, PluginDialogSettings dialogSettings, ReadOnlyDictionary<Quaneren.Core.Layer, ToolReference> toolReferences,
                                   IToolCollectionSource toolCollectionSource) {
            Settings = settings;
            DialogSettings = dialogSettings;
            ToolReferences = toolReferences;
            ToolCollectionSource = toolCollectionSource;
        }

        public SlicerSettings Settings { get; }

        public PluginDialogSettings DialogSettings { get; }

        public ReadOnlyDictionary<Quaneren.Core.Layer, ToolReference> ToolReferences { get; }

        public IToolCollectionSource ToolCollectionSource { get; }

    }

}
