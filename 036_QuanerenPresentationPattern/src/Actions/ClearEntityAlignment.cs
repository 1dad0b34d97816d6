/*
 * Clears entity alignment with Ctrl+Alt+0, using either the left-hand or the right-hand Ctrl and
 * Alt keys. It does nothing while the editor is busy or when the ClearEntityAlignment feature
 * reports that it cannot run.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{

    public sealed class ClearEntityAlignment : Action
    {
        public ClearEntityAlignment(IEditor editor) : base(editor) { }

        public override string Id => nameof(ClearEntityAlignment);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // ModifierKeyState.Two requires both listed modifiers from the same side of the
                // keyboard, so Ctrl alone with 0 does not match.
                yield return new ModifierKeyProfile(Id, Key.D0, KeyState.Down, false, new[] { Key.LeftCtrl, Key.LeftAlt }, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(Id, Key.D0, KeyState.Down, false, new[] { Key.RightCtrl, Key.RightAlt }, ModifierKeyState.Two);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy) return;

            var feature = this.GetFeature<Features.ClearEntityAlignment>();
            if (!feature.CanExecute()) return;

            feature.Execute();
        }
    }
}
