/*
 * Carries the dialog outcome. The constructor copies the given presets into a read-only list, so
 * later changes to the source collection are not seen, and a null sequence throws.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public class DuplicateOffsetPresetsDialogResult
    {
        public DuplicateOffsetPresetsDialogResult(bool dialogResult, IEnumerable<DuplicateOffsetPreset> presets)
        {
            DialogResult = dialogResult;
            Presets = presets.ToList().AsReadOnly();
        }

        public bool DialogResult { get; }

        public ReadOnlyCollection<DuplicateOffsetPreset> Presets { get; }
    }
}
