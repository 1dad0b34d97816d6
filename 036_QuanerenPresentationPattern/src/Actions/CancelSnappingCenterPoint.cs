/*
 * Cancels snapping a center point when a right-button mouse-down comes with one Ctrl key held. In
 * the snap-center-point state, it disables the snap controller and sets the canceled-operation
 * state.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CancelSnappingCenterPoint : Action
    {
        /// <summary>
        /// The other cancel actions here use the inherited SnapController, but this one keeps its
        /// own injected controller. A null argument throws ArgumentNullException at construction.
        /// </summary>
        public CancelSnappingCenterPoint(IEditor editor, SnapController snapController) : base(editor, false)
        {
            _snapController = snapController ?? throw new ArgumentNullException(nameof(snapController));
        }

        private readonly SnapController _snapController;

        public override string Id { get; } = "CancelSnappingCenterPoint";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed,
                    MouseButtonState.Released, MouseButton.Right, 1, new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Other states return at once and leave the snap controller enabled.
            if (!(CurrentState is SnapCenterPoint))
                return;

            _snapController.Disable(true);
            CurrentState = new OperationCanceled(isNotCancelingWithLeftMouseDown: false);
        }
    }
}
