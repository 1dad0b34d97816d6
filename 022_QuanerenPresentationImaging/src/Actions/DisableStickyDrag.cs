using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;
using JetBrains.Annotations;
using Action = Quaneren.Presentation.Imaging.Actions.Action;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// An action that disables sticky drag of <see cref="StickyDrag"/>.
    /// </summary>
    public class DisableStickyDrag : Action
    {
        /// <summary>
        /// Constructs a new <see cref="DisableStickyDrag"/>.
        /// </summary>
        /// <param name="editor">The editor that this action will affect.</param>
        public DisableStickyDrag(IEditor editor) : base(editor)
        {
        }

        /// <inheritdoc/>
        public override string Id => "DisableStickyDrag";

        /// <summary>
        /// Executes this action.
        /// </summary>
        [UsedImplicitly]
        public override void Execute(ProfileData data)
        {
            if (!(Editor.CurrentState is StickyDrag state))
            {
                return;
            }
            // The timer is disposed before the state is replaced, because None does not own it.
            state.Cleanup();
            Editor.CurrentState = new None();
            Editor.View.ReleaseMouseCapture();
        }
    }
}
