/*
 * Handles release of either Ctrl key by clearing the Ctrl bit in the shared modifier flags and,
 * unless a creation is under way, undoing center-point snapping. Idle or canceled states only
 * re-run selection detection. A SnapEntities state on a center point is swapped for a
 * BypassSetupConditions state aimed at DragEntities, and the drag is run. Every other state,
 * including snapping at other interactive points, is left unchanged.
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
    ///     This action disables heightened snapping behavior.
    /// </summary>
    public sealed class DisableModifierFlagCtrl : Action
    {
        /// <summary>
        ///     Initializes a new instance of the DisableModifierFlagCtrl class.
        /// </summary>
        public DisableModifierFlagCtrl(IEditor editor)
            : base(editor, false) { }

        /// <summary>
        ///     <inheritdoc cref="Action.Id" />
        /// </summary>
        public override string Id => nameof(DisableModifierFlagCtrl);

        /// <summary>
        ///     <inheritdoc cref="Action.Profiles" />
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, System.Windows.Input.Key.LeftCtrl, KeyState.Up, false);
                yield return new KeyProfile(Id, System.Windows.Input.Key.RightCtrl, KeyState.Up, false);
            }
        }

        /// <summary>
        ///     <inheritdoc cref="Action.Execute" />
        /// </summary>
        public override void Execute(ProfileData data)
        {
            // Repeat key-ups, such as releasing the second Ctrl key, return here once the flag is
            // already clear.
            if (!CurrentModifierFlags.HasFlag(ModifierFlags.Ctrl)) return;

            CurrentModifierFlags &= ~ModifierFlags.Ctrl;

            if (EditingSource.EditingTool is CreationTool { IsCreating: true } || EditingSource.EditingTool is FreeHandNotchCreationTool) return;

            switch (CurrentState)
            {
                case null:
                    break;

                case Core.Editors.States.None:
                case OperationCanceled:
                    SelectionAssistant.Detect();
                    break;

                case States.SnapEntities snapEntities when snapEntities.InteractivePoint is CenterPoint:
                {
                    // Rendering is shut off across the switch and turned back on only after the
                    // drag has run, so the in-between state is not drawn.
                    Canvas.ShutoffRendering(true);

                    SnapController.Disable(true);
                    // No previous state is passed, and the start point is the center point's own
                    // position converted to view coordinates rather than the mouse position.
                    CurrentState = new BypassSetupConditions(null, typeof(DragEntities), snapEntities.InteractivePoint, Canvas.Viewer.GetViewPoint(snapEntities.InteractivePoint.Position.ToVector2()).ToPoint());
                    Run<DragEntities>();

                    Canvas.ShutoffRendering(false);

                    break;
                }
            }
        }
    }
}
