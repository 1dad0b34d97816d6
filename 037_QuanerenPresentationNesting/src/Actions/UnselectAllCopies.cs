/*
 * Handles a left mouse-up on the nest while idle: it either clears virtual selection flags or
 * deselects every copy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class UnselectAllCopies : Action
    {
        public UnselectAllCopies(IEditor editor) : base(editor) { }

        public override string Id => "UnselectAllCopies";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
            }
        }

        public override void Execute(ProfileData data)
        {
            // This needs the None state and keyboard focus at mouse-down; a click made while the
            // editor lacked keyboard focus changes nothing.
            if(!(CurrentState is None) || !InputEventManager.HadKeyboardFocusOnMouseDown)
                return;

            // With a single SelectedCopy set, or nothing in Selected, only virtual selections are
            // cleared; otherwise all copies are deselected.
            if (SelectedCopy != null || !CurrentCopies.Selected.Any())
            {
                // ToList fixes the set once, so the Any check and the loop see the same copies;
                // when none is virtual, neither rendering nor the cleared event happens.
                var virtualCopies = CurrentCopies.Where(e => e.Value.IsVirtuallySelected).ToList();

                if (!virtualCopies.Any())
                    return;

                foreach (var copy in virtualCopies)
                {
                    copy.Value.IsVirtuallySelected = false;
                }

                Canvas.Render();
                Editor.OnVirtuallySelectedCleared();
            }
            else
                this.DeselectAllCopies();
        }
    }
}
