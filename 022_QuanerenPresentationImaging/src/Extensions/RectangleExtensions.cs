using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Imaging.Extensions
{
    /// <summary>
    /// Defines extension methods for the <see cref="Int32Rect"/> structure.
    /// </summary>
    [PublicAPI]
    public static class RectangleExtensions
    {
        /// <summary>
        /// Gets the specified rectangle in image coordinates.
        /// </summary>
        /// <param name="rect">The rectangle to represent in image space.</param>
        /// <param name="editor">The editor with <see cref="IEditor.Canvas"/> property set.</param>
        public static RectangularBounds ToImageSpace([NotNull] this System.Windows.Int32Rect rect, [NotNull] IEditor editor)
        {
            // The corners are converted separately, so RectangularBounds is built from two points.
            // For example, X=10, Width=5 uses image points for 10 and 15.
            var tl = editor.GetImagePoint(new Point(rect.X, rect.Y)).ToPoint();
            var br = editor.GetImagePoint(new Point(rect.X + rect.Width, rect.Y + rect.Height)).ToPoint();
            return new RectangularBounds(new[] { tl, br });
        }
    }
}
