/*
 * Cancels a pattern drag that is in progress. It ends bitmap rendering on the canvas and moves the
 * editor to the canceled-operation state. It fires on Escape or on a mouse move whose button
 * states match the listed profile.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class CancelDraggingPatterns : Action
    {
        #region Constructors

        public CancelDraggingPatterns(IEditor editor) : base(editor)
        { }
    
        #endregion

        #region Methods

        public override void Execute(ProfileData data)
        {
            // In any other state the action returns at once and does not touch the canvas or the
            // state.
            if (!(CurrentState is States.DragPatterns))
                return;

            // Bitmap rendering is ended before the state is replaced, so the canvas does not
            // remain in that rendering mode once the drag is left.
            Canvas.EndBitmapRendering();
            CurrentState = new OperationCanceled();
        }

        #endregion

        #region Public Properties

        public override string Id => "CancelDraggingPatterns";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed,
                    MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        #endregion
    }
}
