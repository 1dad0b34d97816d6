/*
 * Tab moves focus to the panel content through FocusPanelContent. While IsBusy is true, the key
 * press is ignored and focus stays where it is.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class FocusContent : Action
    {
        public FocusContent(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(FocusContent);

        public override IEnumerable<Profile> Profiles
        {
            get { yield return new KeyProfile(Id, Key.Tab, KeyState.Down, false); }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy)
                return;

            FocusPanelContent();
        }
    }
}
