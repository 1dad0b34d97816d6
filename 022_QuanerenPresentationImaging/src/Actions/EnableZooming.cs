using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;
using Quaneren.Presentation.Core.Editors.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// Represents an <see cref="Action"/> that enables zooming.
    /// </summary>
    public class EnableZooming :
        Action
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnableZooming"/> class.
        /// </summary>
        /// <param name="editor">The <see cref="IEditor"/> associated with the action.</param>
        public EnableZooming(IEditor editor) :
            base(editor)
        {
        }


        /// <summary>
        /// Gets the identifier of the action.
        /// </summary>
        public override string Id => "EnableZooming";


        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="data">The <see cref="ProfileData"/> associated with the action.</param>
        public override void Execute(ProfileData data)
        {

            // Zoom mode can only be entered from ViewerNavigation or None, so an already zooming
            // editor is never wrapped a second time and other states are not interrupted.
            if (Editor.Canvas != null && (Editor.CurrentState is ViewerNavigation || Editor.CurrentState is None))
            {
                // The current state is passed in before it is replaced, so it can be restored when
                // zooming is turned off.
                Editor.CurrentState = new Zooming(Editor.CurrentState);
            }

        }
    }
}
