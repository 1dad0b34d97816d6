using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// Represents an <see cref="Action"/> that disables zooming.
    /// </summary>
    public class DisableZooming :
        Action
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DisableZooming"/> class.
        /// </summary>
        /// <param name="editor">The <see cref="IEditor"/> associated with the action.</param>
        public DisableZooming(IEditor editor) :
            base(editor)
        {
        }


        /// <summary>
        /// Gets the identifier of the action.
        /// </summary>
        public override string Id => "DisableZooming";


        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="data">The <see cref="ProfileData"/> associated with the action.</param>
        public override void Execute(ProfileData data)
        {

            // Does nothing when no canvas is loaded or the editor is not zooming, so repeated or
            // stray disable commands leave the current state untouched.
            if (Editor.Canvas != null && Editor.CurrentState is Zooming zoom)
            {
                // Restores the state captured when zooming began, which keeps navigation mode
                // alive across a zoom gesture.
                Editor.CurrentState = zoom.PreviousState;
            }

        }
    }
}
