using System.Collections.Generic;
using System.Windows.Input;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    ///     This action ends drag along axis mode, and reverts back to original drag mode.
    /// </summary>
    public sealed class EndDraggingEntitiesAlongAxis : Action
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="EndDraggingEntitiesAlongAxis" /> class.
        /// </summary>
        public EndDraggingEntitiesAlongAxis(IEditor editor)
            : base(editor, false) { }

        /// <summary>
        ///     <inheritdoc cref="Action.Id" />
        /// </summary>
        public override string Id => nameof(EndDraggingEntitiesAlongAxis);

        /// <summary>
        ///     <inheritdoc cref="Action.Profiles" />
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightShift, KeyState.Up, false);
            }
        }

        /// <summary>
        ///     <inheritdoc cref="Action.Execute" />
        /// </summary>
        public override void Execute(ProfileData data)
        {
            // Only an axis-constrained drag is ended; Shift releases in other states are ignored.
            if (!(CurrentState is States.DragEntitiesAlongAxis dragEntitiesAlongAxis)) return;

            // clean up
            Canvas.RemoveRenderDescriptions(dragEntitiesAlongAxis.GuideRenderDescriptions);
            // The axis drag kept the state it replaced, and the drag goes on from that state
            // instead of from a new one.
            CurrentState = dragEntitiesAlongAxis.PreviousState;
            Run<DragEntities>(data);
        }
    }
}
