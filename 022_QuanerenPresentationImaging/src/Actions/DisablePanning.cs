using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;
using JetBrains.Annotations;
using Action = Quaneren.Presentation.Imaging.Actions.Action;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// An action that disables panning and locks the canvas.
    /// </summary>
    public class DisablePanning : Action
    {
        /// <summary>
        /// Constructs a new <see cref="DisablePanning"/>.
        /// </summary>
        /// <param name="editor">The editor that this action will affect.</param>
        public DisablePanning(IEditor editor) : base(editor)
        {
        }

        /// <inheritdoc/>
        public override string Id => "DisablePanning";

        /// <summary>
        /// Executes this action.
        /// </summary>
        [UsedImplicitly]
        public override void Execute(ProfileData data)
        {
            var state = Editor.CurrentState as Panning;
            if (Editor.Canvas == null || state == null)
            {
                return;
            }

            // The previous state is restored before panning is turned off, so input arriving
            // afterwards sees the restored state.
            Editor.CurrentState = state.PreviousState;
            Editor.Canvas.Pan(false);
            // Continuous rendering is stopped together with panning.
            Editor.Canvas.EnableContinuousRendering(false);
            Editor.Canvas.ReleaseMouseCapture();
            Editor.Canvas.Cursor = null;
        }
    }
}
