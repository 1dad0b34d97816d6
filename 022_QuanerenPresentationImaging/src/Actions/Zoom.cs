using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging.States;
using SharpDX;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// Represents an <see cref="Action"/> that zooms.
    /// </summary>
    public class Zoom :
        Action
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Zoom"/> class.
        /// </summary>
        /// <param name="editor">The <see cref="IEditor"/> associated with the action.</param>
        public Zoom(IEditor editor) :
            base(editor)
        {
        }


        /// <summary>
        /// Gets the identifier of the action.
        /// </summary>
        public override string Id => "Zoom";


        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="data">The <see cref="ProfileData"/> associated with the action.</param>
        public override void Execute(ProfileData data)
        {
            if (Editor.Canvas == null)
            {
                return;
            }

            if (!(Editor.CurrentState is Zooming))
            {
                return;
            }

            // The drag since the last tracked point is converted from pixels to inches using Ppi,
            // so the same physical mouse movement zooms equally on any screen density.
            var mouseAmount = new Vector2((float)(Editor.InputEventManager.LastTrackedPoint.X - Editor.InputEventManager.TrackedPoint.X) / Editor.Ppi,
                (float)(Editor.InputEventManager.LastTrackedPoint.Y - Editor.InputEventManager.TrackedPoint.Y) / Editor.Ppi);


            // Only vertical movement counts. A half-inch drag gives a factor of 1.5, or its
            // reciprocal of about 0.667 in the other direction, so opposite drags of equal length
            // cancel and no movement gives 1.
            var maximum = 1f + System.Math.Abs(mouseAmount.Y);
            var minimum = 1f / maximum;
            var value = mouseAmount.Y < 0f ? minimum : maximum;

            // Zooms around the original click point rather than the moving cursor, so the clicked
            // spot stays fixed while the mouse is dragged.
            Editor.Canvas.Zoom(Editor.InputEventManager.ClickPoint.ToVector2(), value);
        }
    }
}
