namespace Quaneren.CadShotVision.Presentation
{
    /// <summary>
    /// The pen types that can be rendered by the CadShotEditor.
    /// </summary>
    public enum ElementType
    {
        /// <summary>
        /// The order of these members sets their numeric values, so any stored or compared values
        /// depend on it.
        /// </summary>
        InteriorPerimeterPoint,

        CornerPerimeterPoint,

        Notch,

        Pattern,

        Paint,

        Mark
    }
}
