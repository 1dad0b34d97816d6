/*
 * Holds the presets shown together and converts them to and from data. GetData collects each
 * preset's data in collection order; WithData replaces the whole contents, building every preset
 * with the same tool map, settings source and callbacks.
 */
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Core.Editors
{
    public class SeamPresetCollection : ObservableCollection<SeamPreset>
    {
        public SeamPresetCollection()
        {
        }

        public SeamPresetCollectionData GetData()
        {
            return new SeamPresetCollectionData(this.Select(p => p.GetData()));
        }
        public void WithData(SeamPresetCollectionData data, ToolMap toolMap, IPresentationSettingsSource settingsSource, 
            Action<SeamPreset> changeActivePresetAction, Action<SeamPreset> applyAction)
        {
            Clear();
            foreach (var preset in data.Presets)
            {
                // IsChecked is set after construction because the data constructor does not copy
                // the active flag.
                Add(new SeamPreset(preset, toolMap, settingsSource, changeActivePresetAction, applyAction) { IsChecked = preset.IsActive });
            }
        }
    }
}
