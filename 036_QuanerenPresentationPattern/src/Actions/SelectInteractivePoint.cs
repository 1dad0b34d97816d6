/*
 * Mouse-down action that selects one interactive point of the single interactively selected
 * entity. The closest point found by the selection assistant is handed either to geometry-point
 * selection with its index, or to notch-point selection with its notch. Each kind is handled only
 * if the selector tool settings enable it. With zero or several selected entities, or while busy,
 * nothing happens.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SelectInteractivePoint : Action
    {
        public SelectInteractivePoint(IEditor editor) : base(editor, false) { }

        public override string Id
        {
            get { return "SelectInteractivePoint"; }
        }

        public override System.Collections.Generic.IEnumerable<Core.Inputs.Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy || EntityVisuals.SelectedInteractive.Count() != 1)
                return; // ignored because (A) not supported for multiple selected entities, or (B) another operation is already in progress

            var selectorToolSettings = GetSettings<SelectorToolSettings>(true);

            // A null point, another point type, or a point type disabled in settings matches no
            // case and is ignored.
            switch (SelectionAssistant.ClosestInteractivePoint)
            {
                case GeometryPoint geometryPoint when selectorToolSettings.IsSelectingGeometryPointsEnabled:
                    // The entity is taken from the point's parent visual, so the selected point
                    // always belongs to that visual's entity.
                    SelectGeometryPoint(geometryPoint.ParentVisual.Entity, geometryPoint.PointIndex);
                    break;

                case NotchPoint notchPoint when selectorToolSettings.IsSelectingNotchPointsEnabled:
                    SelectNotchPoint(notchPoint.ParentVisual.Entity, notchPoint.Notch);
                    break;
            }
        }
    }
}
