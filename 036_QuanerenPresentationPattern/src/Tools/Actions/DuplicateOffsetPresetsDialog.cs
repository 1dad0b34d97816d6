/*
 * Runs the preset editor modally over a fresh context. It turns the window's nullable result into
 * a plain flag and hands back the edited presets only when that flag is true.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class DuplicateOffsetPresetsDialog
    {
        public static readonly object DuplicateOffsetPresetValidationKey = new object();

        public static DuplicateOffsetPresetsDialogResult ShowDialog(IEnumerable<DuplicateOffsetPreset> offsets,
            IPresentationSettingsSource settingsSource, Window ownerWindow)
        {
            var context = new DuplicateOffsetPresetsContext(offsets, settingsSource);
            var window = new DuplicateOffsetPresetsWindow {DataContext = context, Owner = ownerWindow};
            var result = window.ShowDialog();
            var dialogResult = result ?? false;
            // A false or null result yields an empty list, so callers must check DialogResult
            // before using Presets.
            var presets = dialogResult ? context.Presets : new ObservableCollection<DuplicateOffsetPreset>();
            return new DuplicateOffsetPresetsDialogResult(dialogResult, presets);
        }
    }
}
