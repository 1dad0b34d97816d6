/*
 * Clears the guides when X is pressed with one Shift key held. While the editor is busy the
 * shortcut is ignored and the guides stay.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class RemoveGuides : Action
    {
        public RemoveGuides(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(RemoveGuides);

        public override IEnumerable<Profile> Profiles
        {
            get { yield return new ModifierKeyProfile(Id, Key.X, KeyState.Down, false, new Key[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One); }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy)
                return;

            // The whole Guides collection is cleared; no single guide is picked out.
            Guides.Clear();
        }
    }
}
