/*
 * Handles release of either Alt key by clearing the Alt bit in the shared modifier flags and,
 * unless a creation is under way, leaving scaling behavior. After SetupInteractivePoints(false)
 * from ScalingModeBase, it switches on the current state. Idle or canceled states only re-run
 * selection detection. Each of the three scaling states is replaced by a BypassSetupConditions
 * state aimed at DragGeometryPoints, carrying the same geometry points and the tracked canvas
 * point, so a plain drag resumes under the pointer.
 */
using System.Collections.Generic;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    ///     This action disables heightened snapping behavior for scaling.
    /// </summary>
    public sealed class DisableModifierFlagAlt : ScalingModeBase
    {
        /// <summary>
        ///     Initializes a new instance of the DisableModifierFlagAlt class.
        /// </summary>
        public DisableModifierFlagAlt(IEditor editor)
            : base(editor) { }

        /// <summary>
        ///     <inheritdoc cref="Action.Id" />
        /// </summary>
        public override string Id => nameof(DisableModifierFlagAlt);

        /// <summary>
        ///     <inheritdoc cref="Action.Profiles" />
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, System.Windows.Input.Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, System.Windows.Input.Key.RightAlt, KeyState.Up, false);
            }
        }

        /// <summary>
        ///     <inheritdoc cref="Action.Execute" />
        /// </summary>
        public override void Execute(ProfileData data)
        {
            // A second Alt key-up, such as releasing the other Alt key, finds the flag already
            // clear and does nothing more.
            if (!CurrentModifierFlags.HasFlag(ModifierFlags.Alt)) return;

            CurrentModifierFlags &= ~ModifierFlags.Alt;

            // The flag is cleared before this check, so it stays in step with the keyboard even
            // while a creation is in progress or the free-hand notch tool is active, when the rest
            // is skipped.
            if (EditingSource.EditingTool is CreationTool { IsCreating: true } || EditingSource.EditingTool is FreeHandNotchCreationTool) return;
            // Runs for every current state below, null included.
            SetupInteractivePoints(false);

            switch (CurrentState)
            {
                case null:
                    break;

                case Core.Editors.States.None:
                case OperationCanceled:
                    SelectionAssistant.Detect();
                    break;

                case States.DragGeometryPointsWithScaling dragGeometryPointsWithScaling:
                {
                    CurrentState = new BypassSetupConditions(dragGeometryPointsWithScaling, typeof(DragGeometryPoints), dragGeometryPointsWithScaling.GeometryPoints, InputEventManager.TrackedCanvasPoint.ToPoint());
                    // Only this case forwards the profile data to the resumed drag.
                    Run<DragGeometryPoints>(data);
                    break;
                }

                case States.SnapGeometryPointsWithScaling snapGeometryPointsWithScaling:
                {
                    // Order matters here: the scaling snap is ended first, then the plain drag is
                    // started from the replaced state, and snapping is begun again on top of that
                    // drag.
                    Run<EndSnappingGeometryPointsWithScaling>();

                    CurrentState = new BypassSetupConditions(snapGeometryPointsWithScaling, typeof(DragGeometryPoints), snapGeometryPointsWithScaling.GeometryPoints, InputEventManager.TrackedCanvasPoint.ToPoint());
                    Run<DragGeometryPoints>();
                    Run<BeginSnappingGeometryPoints>();

                    break;
                }

                case States.DragGeometryPointsAlongAxisWithScaling dragGeometryPointsAlongAxisWithScaling:
                {
                    // Same end, replace, drag, begin order as the snap case, here restoring
                    // dragging along an axis.
                    Run<EndDraggingGeometryPointsAlongAxisWithScaling>();

                    CurrentState = new BypassSetupConditions(dragGeometryPointsAlongAxisWithScaling, typeof(DragGeometryPoints), dragGeometryPointsAlongAxisWithScaling.GeometryPoints, InputEventManager.TrackedCanvasPoint.ToPoint());
                    Run<DragGeometryPoints>();
                    Run<BeginDraggingGeometryPointsAlongAxis>();

                    break;
                }
            }
        }
    }
}
