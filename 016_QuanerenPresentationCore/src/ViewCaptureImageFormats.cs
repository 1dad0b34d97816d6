namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Defines image file format to export captured view as.
    /// </summary>
    public enum ViewCaptureImageFormats
    {
        /// <summary>
        /// Bmp is zero and therefore the default format.
        /// </summary>
        Bmp,

        Jpg,

        Png,
    }
}
