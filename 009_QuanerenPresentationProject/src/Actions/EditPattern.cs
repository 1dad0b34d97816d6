/*
 * Runs the pattern edit command from a mouse-down profile with a trailing count of 2, but only
 * when no other editing state is active.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class EditPattern : Action
    {
        public EditPattern(IEditor editor)
            : base(editor)
        { }

        public override string Id { get { return "EditPattern"; } }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(
                    Id,
                    MouseEvent.MouseDown,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    2);
            }
        }

        public override void Execute(ProfileData data)
        {
            // A preceding press may already have started drag setup in DragPatterns. Dropping back
            // to None lets the edit go ahead, and the pending bitmap callback then finds None and
            // does nothing.
            if (CurrentState is PreparingToTransformPatterns)
            {
                CurrentState = new None();
            }
            // EditPatternCommand may be null. CanExecute is checked with a null parameter, while
            // Execute receives the release point.
            if (CurrentState is None &&
                EditPatternCommand is not null &&
                EditPatternCommand.CanExecute(null))
            {
                if (PatternInfoTipView.Visibility == Visibility.Visible)
                {
                    PatternInfoTipView.Visibility = Visibility.Hidden;
                }
                EditPatternCommand.Execute(InputEventManager.ReleasePoint);
            }
        }
    }
}
