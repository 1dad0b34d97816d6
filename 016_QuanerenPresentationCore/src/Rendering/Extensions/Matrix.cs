/*
 * Negates the Y component of the scale vector to mirror the matrix vertically. The matrix is
 * passed by value, so the caller's copy is left unchanged.
 */
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering.Extensions
{
    public static class Matrix
    {
        public static Matrix3x2 FlipY(this Matrix3x2 matrix)
        {
            matrix.ScaleVector = new Vector2(matrix.ScaleVector.X, -matrix.ScaleVector.Y);
            return matrix;
        }
    }
}
