/*
 * Shrinks the current snapping step when the mouse wheel turns down. In radial point snapping it
 * divides the radial delta. In any of the four rotation states it divides the rotation delta, but
 * only when rotation snapping is on. Each step is refused when the result would fall below the
 * matching minimum. Settings are updated only after the visuals change, so a refused step leaves
 * everything as it was.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Pattern.Actions
{

    public sealed class DecreaseSnapDelta : Action
    {
        public DecreaseSnapDelta(IEditor editor) : base(editor) { }

        public override string Id => nameof(DecreaseSnapDelta);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseWheelProfile(Id, WheelDirection.Down);
            }
        }

        void DecreaseRotationDelta(States.IRotationVisualProvider provider)
        {
            var settings = EditingSource.SettingsSource.PatternEditorSettings;
            // With a delta of 15 and a divisor of 3, the new delta is 5, and the next wheel step
            // would try 5/3.
            var newDelta = settings.RotationSnappingDelta / settings.RadialSnappingMultiplierDivisor;
            if (newDelta < PatternEditorSettings.MinimumRotationSnappingDelta) return;

            // The old tick visuals are removed from the canvas before rebuilding, or stale ticks
            // would stay drawn next to the new ones.
            Canvas.RemoveRenderDescriptions(provider.RotationVisual.TickVisuals.Select(v => v.RenderDescription));
            provider.RotationVisual.RebuildTicks(newDelta);
            Canvas.AddRenderDescriptions(provider.RotationVisual.TickVisuals.Select(v => v.RenderDescription));
            // The active tick is highlighted again for the current angle, with a width scaled to
            // the viewer's stroke width and scale factor.
            provider.RotationVisual.UpdateActiveTick(provider.Angle, Canvas.Viewer.StrokeWidth * Canvas.Viewer.ScaleFactor);
            settings.RotationSnappingDelta = newDelta;
        }

        public override void Execute(ProfileData data)
        {
            switch (CurrentState)
            {
                case States.SnapGeometryPointToAngle state:
                    {
                        var settings = EditingSource.SettingsSource.PatternEditorSettings;
                        var newDelta = settings.RadialSnappingDelta / settings.RadialSnappingMultiplierDivisor;
                        if (newDelta < PatternEditorSettings.MinimumRadialSnappingDelta) return;

                        // The helper rebuilds the angle snapping for the new step before the
                        // setting is saved.
                        SnapGeometryPointToAngleHelper.ChangeDelta(Editor, this.SnapController, state, newDelta);
                        settings.RadialSnappingDelta = newDelta;

                        break;
                    }
                // All four rotation states share IRotationVisualProvider, so each one uses the
                // same rebuild. Any other state, or any rotation with snapping off, ignores the
                // wheel.
                case SetupRotatingEntitiesAboutCenter state when state.RotationVisual.Parameters.IsRotationSnapping:
                    DecreaseRotationDelta(state);
                    break;
                case States.RotateEntitiesAboutCenter state when state.RotationVisual.Parameters.IsRotationSnapping:
                    DecreaseRotationDelta(state);
                    break;
                case SetupRotatingEntitiesAboutCentroid state when state.RotationVisual.Parameters.IsRotationSnapping:
                    DecreaseRotationDelta(state);
                    break;
                case States.RotateEntitiesAboutCentroid state when state.RotationVisual.Parameters.IsRotationSnapping:
                    DecreaseRotationDelta(state);
                    break;
            }
        }
    }
}
