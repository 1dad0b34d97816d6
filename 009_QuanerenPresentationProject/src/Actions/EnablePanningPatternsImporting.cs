/*
 * Starts panning during an import drag, on Space or a mouse-down profile. It acts only in the
 * States.DragPatternsImporting state, which it wraps in States.PanPatternsImporting with the
 * tracked point as the pan start. It also keeps the preview bitmap under the pointer, and
 * PanPatternsImporting continues from there.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class EnablePanningPatternsImporting : Action
    {
        public EnablePanningPatternsImporting(IEditor editor)
            : base(editor)
        { }

        public override string Id { get { return "EnablePanningPatternsImporting"; } }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Space, KeyState.Down, false);
                yield return new MouseProfile(
                    Id,
                    MouseEvent.MouseDown,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    MouseButtonState.Pressed);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (CurrentState is not States.DragPatternsImporting dragState)
            {
                return;
            }

            Canvas.Pan(true);

            // The drag state is kept inside the pan state so PanPatternsImporting can still reach
            // its bitmap.
            CurrentState = new States.PanPatternsImporting(dragState, InputEventManager.TrackedPoint);

            TranslateBitmapDescriptionByTrackedPoint(dragState.BitmapDescription);
        }
    }
}
