/*
 * Binds Ctrl+Alt+1 to the feature that marks an entity as the primary alignment, passing the key
 * press on only when the editor is idle and the feature allows it.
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
    public sealed class SetEntityAsPrimaryAlignment : Action
    {
        public SetEntityAsPrimaryAlignment(IEditor editor)
            : base(editor, false) { }

        public override string Id => nameof(SetEntityAsPrimaryAlignment);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.D1, KeyState.Down, false, new[] { Key.LeftCtrl, Key.LeftAlt }, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(Id, Key.D1, KeyState.Down, false, new[] { Key.RightCtrl, Key.RightAlt }, ModifierKeyState.Two);
            }
        }

        /// <summary>
        /// The input data is not used; the feature decides on its own what to act on.
        /// </summary>
        public override void Execute(ProfileData data)
        {
            if (IsBusy)
            {
                return;
            }

            // The namespace-qualified name is required because the simple name here would refer to
            // this action class, not to the feature type.
            var feature = this.GetFeature<Features.SetEntityAsPrimaryAlignment>();

            if (!feature.CanExecute())
            {
                return;
            }

            feature.Execute();
        }
    }
}
