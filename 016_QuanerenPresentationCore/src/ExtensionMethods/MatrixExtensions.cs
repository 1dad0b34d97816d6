/*
 * Copies a WPF Matrix and composes two matrices without changing the first one.
 */
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class MatrixExtensions
    {
        public static Matrix Clone(this Matrix m)
        {
            return new Matrix(m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY);
        }

        public static Matrix CloneAndAppend(this Matrix m, Matrix m2)
        {
            // Append multiplies the copy by m2, so m2's transform is applied after m's.
            var newMatrix = m.Clone();
            newMatrix.Append(m2);
            return newMatrix;
        }
    }
}
