/*
 * Deletes the selected control when the Delete key goes down. It acts only with a canvas, a
 * selected control, exactly one selected pattern, and the editor idle or hovering. It leaves
 * patterns with variables applied untouched.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class RemoveControl : Action
    {
        public RemoveControl(IEditor editor) : base(editor)
        {
        }

        public override string Id => "RemoveControl";

        public override IEnumerable<Profile> GetProfiles()
        {
            yield return new KeyProfile(Id, Key.Delete, KeyState.Down, false);
        }

        public override void Execute(ProfileData data)
        {
            // Because && binds tighter than ||, the state check passes only for None or Hovering.
            if (Canvas == null || SelectedControl == null || Patterns.Selected.Count != 1 || !(CurrentState is None) && !(CurrentState is States.Hovering))
            {
                return;
            }
            if (SelectedPattern.VariablesApplied)
            {
                return;
            }
            RemoveControl(SelectedControl.Control);
        }
    }
}
