using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    ///     This action ends snapping behavior for the center point of an entity, and reverts to the original drag mode.
    /// </summary>
    public sealed class EndSnappingCenterPoint : Action
    {
        /// <summary>
        ///     Initializes a new instance of the EndSnappingCenterPoint class.
        /// </summary>
        public EndSnappingCenterPoint(IEditor editor)
            : base(editor, false) { }

        /// <summary>
        ///     <inheritdoc cref="Action.Id" />
        /// </summary>
        public override string Id => nameof(EndSnappingCenterPoint);

        /// <summary>
        ///     <inheritdoc cref="Action.Profiles" />
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.LeftCtrl, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightCtrl, KeyState.Up, false);
            }
        }

        /// <summary>
        ///     <inheritdoc cref="Action.Execute" />
        /// </summary>
        public override void Execute(ProfileData data)
        {
            // Needs both a center-point snap and a DragEntities previous state to return to;
            // otherwise nothing happens.
            if (!(CurrentState is States.SnapEntities { InteractivePoint: CenterPoint } snapEntities) || !(snapEntities.PreviousState is States.DragEntities previousState)) return;

            // Rendering is paused so the switch from snap to drag is not drawn in between.
            Canvas.ShutoffRendering(true);

            SnapController.Disable(true);
            // The cursor the drag captured is put back, since snapping may have changed it.
            SetCursor(previousState.RecaptureCursor);
            // The drag is rebuilt from its own original start point, so the offset is measured as
            // if the snap had never happened.
            CurrentState = new BypassSetupConditions(null, typeof(DragEntities), previousState.InteractivePoint, previousState.StartPoint);
            Run<DragEntities>(data);

            Canvas.ShutoffRendering(false);
        }
    }
}
