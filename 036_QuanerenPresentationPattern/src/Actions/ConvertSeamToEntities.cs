/*
 * Releasing E with a single Ctrl runs the seam-to-entities feature. The release is ignored while
 * the editor is busy or when the feature's CanExecute refuses.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Pattern.Features;

    public sealed class ConvertSeamToEntities : Action
    {
        public ConvertSeamToEntities(IEditor editor) : base(editor) { }

        public override string Id => nameof(ConvertSeamToEntities);

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(this.Id, System.Windows.Input.Key.E, KeyState.Up, false, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (this.IsBusy)
                return;

            // The Features-qualified name picks the feature type rather than this action class,
            // which has the same simple name.
            var feature = this.GetFeature<Features.ConvertSeamToEntities>();
            // A refused feature returns silently, with no feedback and data left unhandled.
            if (!feature.CanExecute())
                return;

            feature.Execute();
        }
    }
}
