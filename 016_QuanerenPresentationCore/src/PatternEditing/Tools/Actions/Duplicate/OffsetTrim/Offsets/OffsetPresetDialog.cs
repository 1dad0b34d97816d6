/*
 * Opens the offset presets window modally over the main window, with an OffsetPresetContext as its
 * data context, and returns the outcome as an OffsetPresetResult.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Offsets
{
    public class OffsetPresetResult
    {
        public OffsetPresetResult(bool result, IEnumerable<OffsetPreset> offsets)
        {
            Offsets = offsets;
            Value = result;
        }

        public IEnumerable<OffsetPreset> Offsets { get; private set; }
        public bool Value { get; private set; }
    }

    public class OffsetPresetDialog
    {
        public static OffsetPresetResult ShowDialog(IEnumerable<OffsetPreset> offsets, ToolSettings settings)
        {
            var presetContext = new OffsetPresetContext(offsets, settings);
            var window = new OffsetPresetsWindow
                         {
                             DataContext = presetContext,
                             Owner = Application.Current.MainWindow,
                         };
            // ShowDialog returns a nullable bool; only true counts as accepted, so both false and
            // null give false.
            var result = window.ShowDialog() == true;
            // On cancel the edited copies are dropped and an empty collection is returned, so
            // callers should check Value before using Offsets.
            return new OffsetPresetResult(result, result ? presetContext.Offsets : new ObservableCollection<OffsetPreset>());
        }
    }
}
