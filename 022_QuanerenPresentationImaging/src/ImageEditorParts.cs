namespace Quaneren.Presentation.Imaging
{
    /// <summary>
    /// Provides <see cref="ImageEditorParts"/> names for required <see cref="System.Windows.Controls.Control"/>
    /// subclasses fields that are derived from <see cref="ImageEditor"/>.
    /// </summary>
    public class ImageEditorParts
    {
        /// <summary>
        /// Contains the name for the view portion of the <see cref="ImageEditorParts"/> editor.
        /// </summary>
        public const string View = "PART_View";
        /// <summary>
        /// Contains the name for the viewer portion of the <see cref="ImageEditorParts"/> editor.
        /// </summary>
        public const string Canvas = "PART_Canvas";

        /// <summary>
        /// Contains the name for the overlay portion of the <see cref="ImageEditorParts"/> editor.
        /// </summary>
        public const string Overlay = "PART_Overlay";
    }
}
