/*
 * Selector over the editor's notch visuals. The nearest-visual search, snapping tolerance and
 * activation all come from PerimeterElementSelector; this class only supplies Editor.NotchVisuals
 * as the candidates.
 */
using System;
using System.Collections.Generic;
using Quaneren.CadShotVision.Presentation.Perimeter.Notches;
using Quaneren.Core;

namespace Quaneren.CadShotVision.Presentation.Perimeter.Selectors
{
    public sealed class NotchSelector : PerimeterElementSelector<NotchElement, NotchVisual>
    {
        public NotchSelector(
            CadShotEditor editor, 
            Func<NotchElement, bool, bool> visualValidationFunc) 
            : base(editor, visualValidationFunc)
        {
        }

        protected override IReadOnlyDictionary<NotchElement, NotchVisual> GetVisuals()
        {
            return Editor.NotchVisuals;
        }
    }
}
