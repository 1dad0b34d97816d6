/*
 * Runs the ConvertToPoly feature when L is released with Ctrl and Alt from the same side of the
 * keyboard. Execution is skipped while the editor is busy. The feature itself decides through
 * CanExecute whether the current content can be converted.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Pattern.Features;

    public sealed class ConvertEntitiesToPolylines : Action
    {
        public ConvertEntitiesToPolylines(IEditor editor) : base(editor) { }

        public override string Id => nameof(ConvertEntitiesToPolylines);

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                // The left and right Ctrl/Alt pairs are declared as separate profiles at
                // ModifierKeyState.Two.
                yield return new ModifierKeyProfile(this.Id, System.Windows.Input.Key.L, KeyState.Up, false, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.LeftAlt }, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(this.Id, System.Windows.Input.Key.L, KeyState.Up, false, new[] { System.Windows.Input.Key.RightCtrl, System.Windows.Input.Key.RightAlt }, ModifierKeyState.Two);
            }
        }

        public override void Execute(ProfileData data)
        {
            // While busy, the key release is ignored entirely and nothing is queued.
            if (this.IsBusy)
                return;

            var convertEntitiesToPolyFeature = this.GetFeature<ConvertToPoly>();
            if (convertEntitiesToPolyFeature.CanExecute())
                convertEntitiesToPolyFeature.Execute();
        }
    }
}
