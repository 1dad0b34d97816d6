namespace Quaneren.CadShotVision.Presentation
{
    /// <summary>
    /// Controls which elements the editor allows to be selected.
    /// </summary>
    public enum CadShotEditorMode
    {
        /// <summary>
        /// Any object on the screen can be selected except the watermark.
        /// </summary>
        ElementSelection,

        /// <summary>
        /// Puts a limit to what element types can be included as part of a confirmed perimeter.
        /// </summary>
        PerimeterConfirmation
    }
}
