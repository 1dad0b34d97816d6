/*
 * Releasing C with one Ctrl key copies through the editor's EditingSource. The release does
 * nothing while the editor is busy.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

    public sealed class CopyEntities : Action
    {
        /// <summary>
        /// registerLoaded is passed straight to the base Action and defaults to false.
        /// </summary>
        public CopyEntities(IEditor editor, bool registerLoaded = false) : base(editor, registerLoaded) { }

        public override string Id => nameof(CopyEntities);

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(this.Id, System.Windows.Input.Key.C, KeyState.Up, false, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // The busy check keeps a copy from running in the middle of another operation.
            if (this.IsBusy)
                return;

            this.EditingSource.Copy();
        }
    }
}
