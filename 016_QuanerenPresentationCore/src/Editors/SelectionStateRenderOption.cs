namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Whether a change of a visual's selection or availability state renders the canvas at once.
    /// </summary>
    public enum SelectionStateRenderOption
    {
        Render,
        DoNotRender
    }
}
