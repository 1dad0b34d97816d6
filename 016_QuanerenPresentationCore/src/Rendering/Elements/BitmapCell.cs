using System;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    /// <summary>
    /// Represents a bitmap and its transformation matrix.
    /// </summary>
    public class BitmapCell : IDisposable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="BitmapCell"/> class.
        /// </summary>
        public BitmapCell(Bitmap bitmap, SharpDX.Matrix3x2 transform)
        {
            // A cell always has a bitmap; null is rejected here.
            Bitmap = bitmap ?? throw new ArgumentNullException(nameof(bitmap));
            Transform = transform;
        }

        /// <summary>
        /// Gets the cell's bitmap.
        /// </summary>
        public Bitmap Bitmap { get; }

        /// <summary>
        /// Gets the cell's transformation matrix.
        /// </summary>
        public SharpDX.Matrix3x2 Transform { get; }

        public void Dispose()
        {
            // Disposes the native bitmap, which is owned by this cell.
            Bitmap?.Dispose();
        }
    }
}
