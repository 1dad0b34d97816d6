/*
 * Switches the editor from None into the SelectMultipleElements state, unless Ctrl or Alt is held.
 */
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class EnableSelectingMultipleElements : Action
    {
        public EnableSelectingMultipleElements(IEditor editor) : base(editor) {}

        public override string Id => "EnableSelectingMultiple";

        public override void Execute(ProfileData data)
        {
            // Only the idle None state can switch; any other state is left untouched.
            if (Editor.CurrentState is not None) { return; }

            // With either Ctrl or Alt down, the state stays None.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || 
                Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) { return; }

            Editor.CurrentState = new States.SelectMultipleElements();
        }
    }
}
