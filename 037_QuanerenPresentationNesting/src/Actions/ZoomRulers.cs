/*
 * Rebuilds both rulers on a mouse-down whose two button states are Pressed, with or without
 * modifiers, while the editor is idle and in Zoomable mode.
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
    public class ZoomRulers : Action
    {
        public ZoomRulers(IEditor editor) : base(editor) { }

        public override string Id => "ZoomRulers";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // This plain profile covers the press with no modifier profile attached.
                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed);
                // These three variants differ only in ModifierKeyState One, Two and Three over
                // AllModifiers, so the same press also matches with modifiers held.
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Pressed, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Uses the same guard as the other ruler actions: any non-None state or Scrollable
            // mode returns, and null rulers are skipped.
            if(!(CurrentState is None) || ViewMode == NestEditorViewMode.Scrollable)
                return;

            VerticalRuler?.Build();
            HorizontalRuler?.Build();
        }
    }
}
