/*
 * Pastes into the editing source on Ctrl+V with one Ctrl key held, and ignores the shortcut while
 * the editor is busy. It is the only action here whose constructor lets the caller choose
 * registerLoaded, which defaults to false like the others.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class PasteEntities : Action
    {
        public PasteEntities(IEditor editor, bool registerLoaded = false)
            : base(editor, registerLoaded)
        {
        }

        public override string Id => nameof(PasteEntities);

        public override IEnumerable<Profile> Profiles
        {
            get { yield return new ModifierKeyProfile(Id, Key.V, KeyState.Down, false, new Key[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One); }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy)
                return;

            EditingSource.Paste();
        }
    }
}
