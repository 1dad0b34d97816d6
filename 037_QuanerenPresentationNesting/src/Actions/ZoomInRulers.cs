/*
 * Rebuilds the vertical and horizontal rulers on the same wheel-up and keypad plus inputs that
 * ZoomIn uses, so the rulers can be redrawn after a zoom.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class ZoomInRulers : Action
    {
        public ZoomInRulers(IEditor editor) : base(editor) { }

        public override string Id => "ZoomInRulers";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseWheelProfile(Id, WheelDirection.Up);
                yield return new KeyProfile(Id, Key.Add, KeyState.Down, false);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Skipped when not idle or in Scrollable mode, the cases where ZoomIn does not zoom;
            // either ruler may be null and is then passed over.
            if(!(CurrentState is None) || ViewMode == NestEditorViewMode.Scrollable)
                return;

            VerticalRuler?.Build();
            HorizontalRuler?.Build();
        }
    }
}
