/*
 * Selector over the editor's perimeter point visuals. All searching, snapping and activation is
 * inherited from PerimeterElementSelector; this class only supplies Editor.PointVisuals as the
 * candidate set.
 */
using System.Collections.Generic;
using Quaneren.CadShotVision.Presentation.Perimeter.Points;
using Quaneren.Core;

namespace Quaneren.CadShotVision.Presentation.Perimeter.Selectors
{
    public sealed class PerimeterPointSelector : PerimeterElementSelector<PerimeterPointElement, PerimeterPointVisual>
    {
        public PerimeterPointSelector(CadShotEditor editor, System.Func<PerimeterPointElement, bool, bool> visualValidationFunc) : base(editor, visualValidationFunc)
        {
        }

        protected override IReadOnlyDictionary<PerimeterPointElement, PerimeterPointVisual> GetVisuals()
        {
            return Editor.PointVisuals;
        }
    }
}
