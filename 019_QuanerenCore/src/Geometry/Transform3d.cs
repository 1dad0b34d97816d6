/*
 * Holds a 4x4 homogeneous 3D transform acting on column vectors (x, y, z, 1), with a matrix stack
 * used as in the 2D version. Each Translate, Rotate or Scale call pushes an elementary matrix, and
 * PreMul pops it and multiplies it on the left, so the newest operation acts on points last. There
 * is no inverse cache. inverse() replaces the matrix in place, which is why Axis3d inverts a copy
 * obtained from BasisChange.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Quaneren.Core.Geometry
{
    public class Transform3d 
    {
        /// <summary>
        /// Current matrix as [row, column]; column 3 holds the translation and row 3 the
        /// homogeneous terms.
        /// </summary>
        private double[,] _matrix = new double[4,4];
        private readonly Stack<double[,]> _stack = new Stack<double[,]>();
        
        public Transform3d()
        {
            LoadI();
        }

        public double[,] Data 
        { 
            get
            {
                return CopyOf(_matrix);
            }
            set
            {
                // An array that does not hold 16 elements calls Debugger.Break and throws;
                // accepted data is copied.
                if (value.Length != 16)
                {
                    Debugger.Break();
                    throw new ArgumentException("Transform3d data is always 4,4", "value");
                }
                _matrix = CopyOf(value);
            }
        }
        
        public void Set(Transform3d tm)
        {
            // Copies only the matrix; the other instance's stack is not carried over.
            _matrix = CopyOf(tm._matrix);
        }

        static private double[,] CopyOf(double[,] tm)
        {
            return (double[,])tm.Clone();
        }

        static private double[,] NewMatrix
        {
            get
            {
                return new double[4,4];
            }
        }

        public void LoadI()
        {
            // A fresh array keeps the entry PushI just saved on the stack from being overwritten.
            _matrix = NewMatrix;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    _matrix[j, i] = j == i ? 1.0 : 0.0;
                }
            }
        }

        public void Translate(Point3d v)
        {
            PushTranslate(v);
            PreMul();
        }

        public void RotateX(double a)
        {
            PushRotateX(a);
            PreMul();
        }

        public void RotateY(double a)
        {
            PushRotateY(a);
            PreMul();
        }

        public void RotateZ(double a)
        {
            PushRotateZ(a);
            PreMul();
        }

        public void RotateV(Point3d v, double a)
        {
            PushRotateV(v, a);
            PreMul();
        }

        public void Scale(Point3d sz)
        {
            PushScale(sz);
            PreMul();
        }

        public void Scale(double s)
        {
            PushScale(s);
            PreMul();
        }

        public void PreMul()
        {
            // Computes new = top x previous, so the pushed matrix acts on points last; on an empty
            // stack, Pop returns the current matrix and loads identity, leaving the result equal
            // to it.
            double[,] product = NewMatrix;
            double[,] top = Pop();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += top[j, k] * _matrix[k, i];
                    }
                    product[j, i] = sum;
                }
            }
            _matrix = CopyOf(product);
        }

        public void PostMul()
        {
            // Computes new = previous x top, so the pushed matrix acts on points before the
            // existing transform.
            double[,] product = NewMatrix;
            double[,] top = Pop();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += _matrix[j, k] * top[k, i];
                    }
                    product[j, i] = sum;
                }
            }
            _matrix = CopyOf(product);
        }

        public double[,] Pop()
        {
            // The current matrix is returned as a copy; the one beneath becomes current, or
            // identity when the stack is empty.
            var result = CopyOf(_matrix);
            if (_stack.Count == 0)
            {
                LoadI();
            }
            else
            {
                _matrix = _stack.Pop();
            }
            return result;
        }

        public void Push()
        {
            _stack.Push(_matrix);
            _matrix = CopyOf(_matrix);
        }

        public void PushM(double[,] tm)
        {
            _stack.Push(_matrix);
            _matrix = CopyOf(tm);
        }

        public void PushI()
        {
            _stack.Push(_matrix);
            LoadI();
        }

        public void PushTranslate(Point3d v)
        {
            PushI();
            _matrix[0, 3] = v.X;
            _matrix[1, 3] = v.Y;
            _matrix[2, 3] = v.Z;
        }

        public void PushRotateX(double a)
        {
            PushI();
            _matrix[1, 1] = Math.Cos(a);
            _matrix[1, 2] = -Math.Sin(a);
            _matrix[2, 1] = Math.Sin(a);
            _matrix[2, 2] = Math.Cos(a);
        }

        public void PushRotateY(double a)
        {
            PushI();
            _matrix[0, 0] = Math.Cos(a);
            _matrix[0, 2] = Math.Sin(a);
            _matrix[2, 0] = -Math.Sin(a);
            _matrix[2, 2] = Math.Cos(a);
        }

        public void PushRotateZ(double a)
        {
            PushI();
            // Right-handed rotation of column vectors: RotateZ(pi/2) takes (1,0,0) to (0,1,0); the
            // X and Y versions follow the same pattern in their planes.
            _matrix[0, 0] = Math.Cos(a);
            _matrix[0, 1] = -Math.Sin(a);
            _matrix[1, 0] = Math.Sin(a);
            _matrix[1, 1] = Math.Cos(a);
        }

        public void PushRotateV(Point3d v, double a)
        {
            PushI();
            // Axis-angle rotation matrix about v. The formula assumes v has length 1, and v is
            // used as given. Example: v = (0,0,1) reduces it to the RotateZ matrix.
            double cos = Math.Cos(a);
            double sin = Math.Sin(a);
            double oneMinusCos = 1.0 - cos;
            double x = v.X;
            double y = v.Y;
            double z = v.Z;
            _matrix[0, 0] = cos + (x * x * oneMinusCos);
            _matrix[0, 1] = -z * sin + x * y * oneMinusCos;
            _matrix[0, 2] = y * sin + x * z * oneMinusCos;
            _matrix[1, 0] = z * sin + x * y * oneMinusCos;
            _matrix[1, 1] = cos + (y * y * oneMinusCos);
            _matrix[1, 2] = -x * sin + y * z * oneMinusCos;
            _matrix[2, 0] = -y * sin + x * z * oneMinusCos;
            _matrix[2, 1] = x * sin + y * z * oneMinusCos;
            _matrix[2, 2] = cos + (z * z * oneMinusCos);
        }

        public void PushScale(Point3d sz)
        {
            PushI();
            _matrix[0, 0] = sz.X;
            _matrix[1, 1] = sz.Y;
            _matrix[2, 2] = sz.Z;
        }

        public void PushScale(double s)
        {
            PushI();
            _matrix[0, 0] = (_matrix[1, 1] = (_matrix[2, 2] = s));
        }

        public Point3d Transform(double x, double y, double z)
        {
            // w comes from row 3 and divides every coordinate; it is 1 for the affine matrices
            // built here, and a zero w yields infinities or NaN.
            double w = _matrix[3, 0] * x + _matrix[3, 1] * y + _matrix[3, 2] * z + _matrix[3, 3];
            double x2 = (_matrix[0, 0] * x + _matrix[0, 1] * y + _matrix[0, 2] * z + _matrix[0, 3]) / w;
            double y2 = (_matrix[1, 0] * x + _matrix[1, 1] * y + _matrix[1, 2] * z + _matrix[1, 3]) / w;
            double z2 = (_matrix[2, 0] * x + _matrix[2, 1] * y + _matrix[2, 2] * z + _matrix[2, 3]) / w;
            return new Point3d(x2, y2, z2);
        }

        public Point3d Transform(Point3d pt)
        {
            return Transform(pt.X, pt.Y, pt.Z);
        }

        public Line3d Transform(Line3d ln)
        {
            var points = Transform(new[] {ln.A, ln.B});
            return new Line3d(points[0], points[1]);
        }

        public Point3d[] Transform(params Point3d[] poly)
        {
            var result = new Point3d[poly.Length];
            for (int i = 0; i < poly.Length; i++)
            {
                result[i] = Transform(poly[i]);
            }
            return result;
        }

        public double det()
        {
            double det = 0;
            double sign = 1.0;
            for (int i = 0; i < 4; i++)
            {
                // Laplace expansion along row 0 with alternating signs. Det3X3(0, i) takes rows
                // 1-3 and columns i+1 to i+3 mod 4. That cyclic order is an even permutation of
                // the sorted one, so it equals the ordinary minor.
                det += sign * _matrix[0, i] * Det3X3(0, i);
                sign = -sign;
            }
            return det;
        }


        public void inverse()
        {
            double[,] inverse = NewMatrix;
            double det = this.det();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // sign is +1 for even i + j and -1 for odd. Each cofactor is written
                    // transposed at [j, i] and divided by the determinant. A singular matrix gives
                    // infinite or NaN entries rather than an exception, and identity maps to
                    // itself.
                    double sign = 1.0 - ((i + j)%2)*2.0;
                    inverse[j, i] = sign*Det3X3(i, j)/det;
                }
            }
            _matrix = inverse;
        }

        static private double Det2X2(double a, double b, double c, double d)
        {
            return a * d - b * c;
        }

        private double Sub3X3(int i, int j, int row, int col)
        {
            // Offsets wrapped mod 4 select the 3x3 block that leaves out row i and column j, in
            // cyclic order.
            return _matrix[(i + 1 + row)%4, (j + 1 + col)%4];
        }

        private double Det3X3(int i, int j)
        {
            double det = 0.0;
            for (int k = 0; k < 3; k++)
            {
                // Same cyclic expansion as the 2D determinant, along the block's first row, with
                // each 2x2 minor taken from columns k+1 and k+2 mod 3 of the next two rows.
                det += Sub3X3(i, j, 0, k) * 
                    Det2X2(
                        Sub3X3(i, j, 1, (k + 1)%3), 
                        Sub3X3(i, j, 1, (k + 2)%3),
                        Sub3X3(i, j, 2, (k + 1)%3),
                        Sub3X3(i, j, 2, (k + 2)%3));
            }
            return det;
        }
    }
}
