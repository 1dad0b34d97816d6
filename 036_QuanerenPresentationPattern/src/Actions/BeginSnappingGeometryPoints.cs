/*
 * When Ctrl goes down while geometry points are being dragged, the drag switches into snapping.
 * The snap controller is enabled for the dragged points, the current state is replaced by a
 * snapping state that wraps the drag state, and the SnapGeometryPoints action runs at once. In any
 * other state the key press does nothing.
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
    public sealed class BeginSnappingGeometryPoints : Action
    {
        public BeginSnappingGeometryPoints(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(BeginSnappingGeometryPoints);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.LeftCtrl, KeyState.Down, false);
                yield return new KeyProfile(Id, Key.RightCtrl, KeyState.Down, false);
            }
        }

        /// <summary>
        /// Handed to the snapping state as its cancel callback. It runs
        /// CancelSnappingGeometryPoints and then FinalizeOperation, in that order.
        /// </summary>
        private void Cancel()
        {
            Run<CancelSnappingGeometryPoints>();
            Run<FinalizeOperation>();
        }

        public override void Execute(ProfileData data)
        {
            if (CurrentState is not States.DragGeometryPoints dragGeometryPoints)
                return;

            SnapController.Enable(new InteractivePointMode(dragGeometryPoints.GeometryPoints, true, Ctrl));

            CurrentState = new States.SnapGeometryPoints(dragGeometryPoints, Cancel);

            Run<SnapGeometryPoints>();
        }
    }
}
