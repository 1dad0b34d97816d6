namespace Quaneren.Presentation.Core.Editors.Visuals
{
    /// <summary>
    /// A visual that guides a transformation on the canvas (such as <see cref="RotationVisual"/>),
    /// handed from the state that prepares the transformation to the one that performs it.
    /// </summary>
    public interface IVisualGuide
    {
    }
}
