using Quaneren.Presentation.Imaging;

namespace Quaneren.CadShotVision.Presentation {
    /// <summary>
    /// A type of canvas brush
    /// </summary>
    public sealed class CadShotBrush : EditorBrush {
        /// <summary>
        /// Paint image cursor
        /// </summary>
        public static readonly object PaintCursor = new object();
        /// <summary>
        /// The cursor key is a bare object compared by reference, so it can never collide with a
        /// Color key or with any other brush key.
        /// </summary>
        public CadShotBrush() {
        }
    }
}
