/*
 * Immutable 2D affine matrix in PDF's a b c d e f layout, applied to row vectors: x' = x·m11 +
 * y·m21 + m31 and y' = x·m12 + y·m22 + m32. Multiply composes transforms by returning new values,
 * and nothing is changed in place.
 */
using System.Windows;

namespace Quaneren.Conversion.Pdf
{
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public struct PdfMatrix
    {
        #region Private Fields

        private readonly double _m11;
        private readonly double _m21;
        private readonly double _m31;
        private readonly double _m12;
        private readonly double _m22;
        private readonly double _m32;

        #endregion

        #region Public Methods

        /// <summary>
        /// Arguments come in PDF order m11, m12, m21, m22, m31, m32, which differs from the order
        /// in which the fields are declared.
        /// </summary>
        public PdfMatrix(double m11, double m12, double m21, double m22, double m31, double m32)
        {
            _m11 = m11;
            _m12 = m12;
            _m21 = m21;
            _m22 = m22;
            _m31 = m31;
            _m32 = m32;
        }

        public static PdfMatrix Identity()
        {
            return new PdfMatrix(1, 0, 0, 1, 0, 0);
        }

        public Point Transform(Point point)
        {
            double x = point.X * _m11 + point.Y * _m21 + _m31;
            double y = point.X * _m12 + point.Y * _m22 + _m32;

            return new Point(x, y);
        }

        public Point Transform(double x, double y)
        {
            double x2 = x * _m11 + y * _m21 + _m31;
            double y2 = x * _m12 + y * _m22 + _m32;

            return new Point(x2, y2);
        }

        /// <summary>
        /// Returns other × this, so the argument's transform is applied first. Example: with this
        /// as a translation by 10 in X and the argument as a scale of 2, the result maps (1,1) to
        /// (12,2), scaling first and then shifting.
        /// </summary>
        public PdfMatrix Multiply(PdfMatrix matrix)
        {
            double newM11 = matrix._m11 * _m11 + matrix._m12 * _m21;
            double newM12 = matrix._m11 * _m12 + matrix._m12 * _m22;
            double newM21 = matrix._m21 * _m11 + matrix._m22 * _m21;
            double newM22 = matrix._m21 * _m12 + matrix._m22 * _m22;
            double newM31 = matrix._m31 * _m11 + matrix._m32 * _m21 + _m31;
            double newM32 = matrix._m31 * _m12 + matrix._m32 * _m22 + _m32;

            return new PdfMatrix(newM11, newM12, newM21, newM22, newM31, newM32);
        }

        /// <summary>
        /// Computes the same product as the matrix overload, but takes the other matrix's six
        /// entries directly in constructor order.
        /// </summary>
        public PdfMatrix Multiply(double otherM11, double otherM12, double otherM21, double otherM22, double otherM31, double otherM32)
        {
            double newM11 = otherM11 * _m11 + otherM12 * _m21;
            double newM12 = otherM11 * _m12 + otherM12 * _m22;
            double newM21 = otherM21 * _m11 + otherM22 * _m21;
            double newM22 = otherM21 * _m12 + otherM22 * _m22;
            double newM31 = otherM31 * _m11 + otherM32 * _m21 + _m31;
            double newM32 = otherM31 * _m12 + otherM32 * _m22 + _m32;

            return new PdfMatrix(newM11, newM12, newM21, newM22, newM31, newM32);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the two linear rows and the translation row for the debugger.
        /// </summary>
        private string DebuggerDisplay
        {
            get
            {
                return $"Row 1: {_m11} {_m12} Row 2: {_m21} {_m22} Row3: {_m31} {_m32}";
            }
        }

        #endregion
    }
}
