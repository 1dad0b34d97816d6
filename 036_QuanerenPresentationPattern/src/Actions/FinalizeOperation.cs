/*
 * Ends the current operation on left mouse-up or on release of any Alt, Shift or Ctrl key, but
 * only from certain states. Canceled entity drags or snaps first make all entity parts visible
 * again and end bitmap rendering. WaitForFinalize and OperationCanceled finish directly, and any
 * other state returns untouched. Finishing means going idle, resetting input points to the tracked
 * ones and re-running selection detection, in that order.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    ///     This action ends the current drag or snap operation.
    /// </summary>
    public sealed class FinalizeOperation : Action
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="FinalizeOperation" /> class.
        /// </summary>
        public FinalizeOperation(IEditor editor)
            : base(editor, false) { }

        /// <summary>
        ///     <inheritdoc cref="Action.Id" />
        /// </summary>
        public override string Id => nameof(FinalizeOperation);

        /// <summary>
        ///     <inheritdoc cref="Action.Profiles" />
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
                yield return new KeyProfile(Id, Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightShift, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.LeftCtrl, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightCtrl, KeyState.Up, false);
            }
        }

        /// <summary>
        ///     <inheritdoc cref="Action.Execute" />
        /// </summary>
        public override void Execute(ProfileData data)
        {
            switch (CurrentState)
            {
                case States.CancelDraggingEntities cancelDraggingEntities:
                    ChangeVisibilityOfEntityParts(cancelDraggingEntities.Entities, EntityParts.All, true);
                    Canvas.EndBitmapRendering();
                    break;

                case States.CancelSnappingEntities cancelSnappingEntities:
                    ChangeVisibilityOfEntityParts(cancelSnappingEntities.Entities, EntityParts.All, true);
                    Canvas.EndBitmapRendering();
                    break;

                case WaitForFinalize _:
                    break;

                // This guarded case must come before the plain OperationCanceled case. When the
                // canceled state is flagged IsNotCancelingWithLeftMouseDown and the left button is
                // still pressed, a trigger such as a key release does not finish it, leaving that
                // to a later one such as the mouse-up.
                case OperationCanceled operationCanceled when operationCanceled.IsNotCancelingWithLeftMouseDown && Mouse.LeftButton == MouseButtonState.Pressed:
                    return;

                case OperationCanceled _:
                    break;

                // Unlisted states, including those of other operations, return without going idle.
                default:
                    return;
            }

            Idle();
            InputEventManager.ResetPointsToTracked();
            SelectionAssistant.Detect();
        }
    }
}
