/*
 * This is the scaling counterpart of the Ctrl snapping switch. On Ctrl down during a scaling drag
 * of geometry points, snapping is enabled with the Ctrl and Alt flags combined, the drag state is
 * swapped for a snapping-with-scaling state built from it, and SnapGeometryPointsWithScaling runs
 * immediately. Unlike the plain variant, the new state gets no cancel callback.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;

using static Quaneren.Presentation.Core.Editors.ModifierFlags;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class BeginSnappingGeometryPointsWithScaling : Action
    {
        public BeginSnappingGeometryPointsWithScaling(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(BeginSnappingGeometryPointsWithScaling);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.LeftCtrl, KeyState.Down, false);
                yield return new KeyProfile(Id, Key.RightCtrl, KeyState.Down, false);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Any other state, including a plain drag without scaling, leaves the key press
            // without effect.
            if (CurrentState is not States.DragGeometryPointsWithScaling dragGeometryPointsWithScaling)
                return;

            SnapController.Enable(new InteractivePointWithScalingMode(dragGeometryPointsWithScaling.GeometryPoints, Ctrl | Alt));

            CurrentState = new States.SnapGeometryPointsWithScaling(dragGeometryPointsWithScaling);

            Run<SnapGeometryPointsWithScaling>();
        }
    }
}
