/*
 * Binds Ctrl+Alt+2 to the feature that marks an entity as the secondary alignment. The press is
 * ignored while the editor is busy or when the feature reports that it cannot run.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.Features;
using Key = System.Windows.Input.Key;
using Mouse = System.Windows.Input.Mouse;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SetEntityAsSecondaryAlignment : Action
    {
        public SetEntityAsSecondaryAlignment(IEditor editor)
            : base(editor, false) { }

        public override string Id => nameof(SetEntityAsSecondaryAlignment);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // The left and right Ctrl+Alt pairs are separate profiles, so both keys of a pair
                // must come from the same side.
                yield return new ModifierKeyProfile(Id, Key.D2, KeyState.Down, false, new[] { Key.LeftCtrl, Key.LeftAlt }, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(Id, Key.D2, KeyState.Down, false, new[] { Key.RightCtrl, Key.RightAlt }, ModifierKeyState.Two);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy)
            {
                return;
            }

            // Qualified with Features because this action class has the same simple name.
            var feature = this.GetFeature<Features.SetEntityAsSecondaryAlignment>();

            if (!feature.CanExecute())
            {
                return;
            }

            feature.Execute();
        }
    }
}
