using System.Collections.Generic;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    ///     This action enables heightened snapping behavior.
    /// </summary>
    public sealed class EnableModifierFlagCtrl : Action
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="EnableModifierFlagCtrl" /> class.
        /// </summary>
        public EnableModifierFlagCtrl(IEditor editor)
            : base(editor, false) { }

        /// <summary>
        ///     <inheritdoc cref="Action.Id" />
        /// </summary>
        public override string Id => nameof(EnableModifierFlagCtrl);

        /// <summary>
        ///     <inheritdoc cref="Action.Profiles" />
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, System.Windows.Input.Key.LeftCtrl, KeyState.Down, false);
                yield return new KeyProfile(Id, System.Windows.Input.Key.RightCtrl, KeyState.Down, false);
            }
        }

        /// <summary>
        ///     <inheritdoc cref="Action.Execute" />
        /// </summary>
        public override void Execute(ProfileData data)
        {
            // Repeated Down events from a held key do nothing once the flag is set.
            if (CurrentModifierFlags.HasFlag(ModifierFlags.Ctrl)) return;

            // Only the flag is set here; snapping reads it later instead of changing state now.
            CurrentModifierFlags |= ModifierFlags.Ctrl;
        }
    }
}
