/*
 * Keyboard binding for the reverse command. Pressing R with a Ctrl key runs Execute, which passes
 * the work to the editor's ReverseEntities feature of the same name.
 */
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.Features;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class ReverseEntities : Action
    {
        /// <summary>
        /// registerLoaded defaults to false and is passed unchanged to the base Action.
        /// </summary>
        public ReverseEntities(IEditor editor, bool registerLoaded = false) : base(editor, registerLoaded)
        {
        }

        public override string Id { get; } = nameof(ReverseEntities);

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id,
                    Key.R,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy)
            {
                return;
            }

            // The Features qualifier is required because this action has the same simple name as
            // the feature type.
            var feature = Editor.GetFeature<Features.ReverseEntities>();

            // The feature decides whether reversing applies now; when it declines, the key press
            // has no effect.
            if (feature.CanExecute())
            {
                feature.Execute();
            }
        }
    }
}
