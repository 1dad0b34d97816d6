/*
 * Pans the canvas while an import drag is paused for panning, and keeps the preview bitmap under
 * the pointer at the same time. It acts only in the States.PanPatternsImporting state set by
 * EnablePanningPatternsImporting.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;

using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class PanPatternsImporting : Action
    {
        public PanPatternsImporting(IEditor editor)
            : base(editor)
        { }

        public override string Id { get { return "PanPatternsImporting"; } }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released);
                yield return new MouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    MouseButtonState.Pressed);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (CurrentState is not States.PanPatternsImporting panState)
            {
                return;
            }

            // The bitmap is updated first through the wrapped drag state, then the canvas pans by
            // the whole offset from the pan start. For a start of (300, 300) and a pointer at
            // (340, 280), the pan vector is (40, -20).
            TranslateBitmapDescriptionByTrackedPoint(panState.DragState.BitmapDescription);

            Canvas.Pan((InputEventManager.TrackedPoint - panState.StartPoint).ToVector2());
        }
    }
}
