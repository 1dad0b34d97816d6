namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Marks an editor state (panning, dragging, rotating...) during which the canvas renders
    /// continuously; the editor turns continuous rendering on when such a state begins and off when
    /// it ends.
    /// </summary>
    public interface IContinuousRenderState
    {
    }
}
