/*
 * Responds to mouse wheel up by enlarging the active snapping step. While a geometry point snaps
 * to angles, the radial delta is multiplied by RadialSnappingMultiplierDivisor, applied through
 * SnapGeometryPointToAngleHelper.ChangeDelta, then stored. In the four rotation states with
 * rotation snapping on, IncreaseRotationDelta does the same for the rotation delta, rebuilds the
 * tick visuals on the canvas and re-snaps the current angle. A step whose result would exceed the
 * setting's maximum is skipped and the delta stays as it was. Settings are written only after the
 * visuals are updated, and any other state ignores the wheel.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
    using System;
    using Action = Quaneren.Presentation.Pattern.Action;
    using System.Collections.Generic;
    using System.Linq;
    using Quaneren.Core.Mathematics;
    using Quaneren.Core.Nesting.Pattern;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Editors.Visuals;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
    using Quaneren.Presentation.Core.Rendering.Elements;
    using Quaneren.Presentation.Pattern.States;
    using GalaSoft.MvvmLight.Ioc;

    /// <summary>
    /// Defines an action that increases the snap delta, which is the amount of snapping radii.
    /// </summary>
    public sealed class IncreaseSnapDelta : Action
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IncreaseSnapDelta"/> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        public IncreaseSnapDelta(IEditor editor) : base(editor)
        {
        }

        /// <summary>
        /// Gets the unique ID of this action.
        /// </summary>
        public override string Id { get; } = nameof(IncreaseSnapDelta);

        /// <summary>
        /// Gets the profiles that represent the inputs that are awaited to execute this
        /// action.
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            // Wheel up is the only input; it is not tied to any modifier key.
            get
            {
                yield return new MouseWheelProfile(Id, WheelDirection.Up);
            }
        }

        /// <summary>
        /// Grows the rotation snapping delta for a setup or rotating state and keeps its tick
        /// visuals and angle consistent with the new value.
        /// </summary>
        private void IncreaseRotationDelta(States.IRotationVisualProvider provider)
        {
            var settings = EditingSource.SettingsSource.PatternEditorSettings;
            // For example, a delta of 5 with a multiplier of 3 becomes 15; with a maximum of 90,
            // the steps go 15, 45, and then 135 is refused.
            var delta = settings.RotationSnappingDelta * settings.RadialSnappingMultiplierDivisor;

            // The comparison is strict, so a result equal to the maximum is accepted.
            if (delta > PatternEditorSettings.MaximumRotationSnappingDelta)
            {
                return;
            }

            // The current tick descriptions leave the canvas before the rebuild, and the rebuilt
            // ones are added after, so the canvas shows ticks for the new delta only.
            Canvas.RemoveRenderDescriptions(provider.RotationVisual.TickVisuals
                                                    .Select(v => v.RenderDescription));
            provider.RotationVisual.RebuildTicks(delta);
            Canvas.AddRenderDescriptions(provider.RotationVisual.TickVisuals.Select(v => v.RenderDescription));

            // Setup states have no angle to correct and only reset the active tick. The rotating
            // states re-snap their angle to the new delta.
            if (!(provider is SetupRotatingEntitiesAboutCenter) &&
                !(provider is SetupRotatingEntitiesAboutCentroid))
            {
                switch (provider)
                {
                    case States.RotateEntitiesAboutCenter state:
                    {
                        // The pointer's horizontal displacement in pixels divided by pixels per
                        // inch gives the length passed to GetNearestRotation; for example, 192
                        // pixels at 96 pixels per inch gives 2.
                        var targetLength = state.GetDisplacement(InputEventManager.TrackedPoint).X /
                                           Canvas.DpiScale.PixelsPerInchX;
                        state.Angle = (float)RotationConstraint.GetNearestRotation(targetLength,
                                                                                                  new NonnegativeDouble(delta, 1e-5));
                        break;
                    }
                    // Same computation as the center case, for rotation about the centroid.
                    case States.RotateEntitiesAboutCentroid state:
                    {
                        var targetLength = state.GetDisplacement(InputEventManager.TrackedPoint).X /
                                           Canvas.DpiScale.PixelsPerInchX;
                        state.Angle = (float)RotationConstraint.GetNearestRotation(targetLength,
                                                                                                  new NonnegativeDouble(delta, 1e-5));
                        break;
                    }
                }
            }
            else
            {
                // Highlights tick 0, with a stroke width scaled by the viewer's scale factor.
                provider.RotationVisual.UpdateActiveTick(0,
                                                         Canvas.Viewer.StrokeWidth * Canvas.Viewer.ScaleFactor);
            }

            // Reached only when the new delta is within the maximum; the early return above leaves
            // the setting untouched.
            settings.RotationSnappingDelta = delta;
        }

        /// <summary>
        /// Executes this action.
        /// </summary>
        public override void Execute(ProfileData data)
        {
            // Only the first matching case runs. The rotation cases also require
            // IsRotationSnapping, so wheel input in a non-snapping rotation changes nothing.
            switch (CurrentState)
            {
                case States.SnapGeometryPointToAngle snapGeometryPointToAngle:
                {
                    var settings = EditingSource.SettingsSource.PatternEditorSettings;
                    // Uses the same multiplier as rotation snapping, but checks the result against
                    // its own maximum.
                    var delta = settings.RadialSnappingDelta *
                                settings.RadialSnappingMultiplierDivisor;

                    if (delta > PatternEditorSettings.MaximumRadialSnappingDelta)
                    {
                        return;
                    }

                    // The snapping state is updated before the setting is stored, so a refused
                    // step above leaves both unchanged.
                    SnapGeometryPointToAngleHelper.ChangeDelta(Editor,
                                                               SnapController,
                                                               snapGeometryPointToAngle,
                                                               delta);
                    settings.RadialSnappingDelta = delta;
                    break;
                }
                case SetupRotatingEntitiesAboutCenter rotationVisual when
                rotationVisual.RotationVisual.Parameters.IsRotationSnapping:
                {
                    IncreaseRotationDelta(rotationVisual);
                    break;
                }
                case States.RotateEntitiesAboutCenter rotationVisual when
                rotationVisual.RotationVisual.Parameters.IsRotationSnapping:
                {
                    IncreaseRotationDelta(rotationVisual);
                    break;
                }
                case SetupRotatingEntitiesAboutCentroid rotationVisual when
                rotationVisual.RotationVisual.Parameters.IsRotationSnapping:
                {
                    IncreaseRotationDelta(rotationVisual);
                    break;
                }
                case States.RotateEntitiesAboutCentroid rotationVisual when
                rotationVisual.RotationVisual.Parameters.IsRotationSnapping:
                {
                    IncreaseRotationDelta(rotationVisual);
                    break;
                }
            }
        }
    }
}
