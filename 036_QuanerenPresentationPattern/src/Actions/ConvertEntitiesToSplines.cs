/*
 * Runs the ConvertToSpline feature when S is released with Ctrl and Alt from the same side of the
 * keyboard. Execution is skipped while the editor is busy. The feature's CanExecute decides
 * whether the current content can be converted.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Pattern.Features;

    public sealed class ConvertEntitiesToSplines : Action
    {
        public ConvertEntitiesToSplines(IEditor editor) : base(editor) { }

        public override string Id => nameof(ConvertEntitiesToSplines);

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                // The left and right Ctrl/Alt pairs are declared as separate profiles at
                // ModifierKeyState.Two.
                yield return new ModifierKeyProfile(this.Id, System.Windows.Input.Key.S, KeyState.Up, false, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.LeftAlt }, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(this.Id, System.Windows.Input.Key.S, KeyState.Up, false, new[] { System.Windows.Input.Key.RightCtrl, System.Windows.Input.Key.RightAlt }, ModifierKeyState.Two);
            }
        }

        public override void Execute(ProfileData data)
        {
            // While busy, the release is ignored entirely and nothing is queued.
            if (this.IsBusy)
                return;

            var convertEntitiesToPolyFeature = this.GetFeature<ConvertToSpline>();
            if (convertEntitiesToPolyFeature.CanExecute())
                convertEntitiesToPolyFeature.Execute();
        }
    }
}
