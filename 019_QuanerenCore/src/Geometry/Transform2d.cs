/*
 * Holds a 3x3 homogeneous 2D transform acting on column vectors (x, y, 1), plus a stack of
 * matrices for composing operations. Each Translate, Rotate and Scale call pushes an elementary
 * matrix with a Push helper. PreMultiply then pops it and multiplies it on the left of the
 * previous matrix, so the newest operation is applied to points last. A lazily computed inverse is
 * kept in _mInvCache; every method that changes the matrix values clears it, except Set and
 * Inverse, which hand over a known inverse. ReadOnlyTransform2d wraps an instance and forwards
 * only its non-mutating members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Quaneren.Core.Geometry
{    
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Transform2d : ITransform2d
    {        
        /// <summary>
        /// Current matrix as [row, column]; column 2 holds the translation and row 2 the
        /// homogeneous terms.
        /// </summary>
        private double[,] _matrix = new double[3, 3];
        /// <summary>
        /// Push, PushI and PushMatrix always give _matrix a fresh array after saving the old one,
        /// so edits to the current matrix never reach saved entries.
        /// </summary>
        private readonly Stack<double[,]> _stack = new Stack<double[,]>();
        /// <summary>
        /// Inverse of _matrix when not null; Set shares it by reference and Inverse swaps it with
        /// the current matrix.
        /// </summary>
        private Transform2d _mInvCache;
        
        public Transform2d()
        {
            LoadI();
        }

        public Transform2d(ITransform2d tm) { Set(tm); }
        static private ITransform2d _identity;
        static public ITransform2d Identity
        {
            // Built on first access and wrapped read-only; nothing else references the inner
            // instance, so it stays the identity.
            get { return _identity ?? (_identity = new Transform2d().AsReadOnly()); }
        }

        public bool IsResizeTransform()
        {
            // True for a uniform scale other than plus or minus 1: no off-diagonal terms, equal
            // diagonal entries, and a magnitude away from 1, all within 1e-6. Example: diagonal
            // (2,2) is true; (-1,-1) and (2,3) are false. Translation is not examined.
            return (Math.Abs(_matrix[0, 1]) < 1e-06) &&
                   (Math.Abs(_matrix[1, 0]) < 1e-06) &&
                   (Math.Abs(_matrix[0, 0] - _matrix[1, 1]) < 1e-06) &&
                   (Math.Abs(Math.Abs(_matrix[0, 0]) - 1.0) > 1e-06);
        }

        public bool IsScaleTransform()
        {
            // An off-diagonal term over 1e-6 means this is not a pure scale; after that only a
            // diagonal of (1,1) is rejected, so (1,-1) and (2,3) both count.
            if ((Math.Abs(_matrix[0, 1]) > 1e-06) ||
                (Math.Abs(_matrix[1, 0])) > 1e-06)
            {
                return false;
            }
            if ((Math.Abs(_matrix[0, 0] - 1.0) < 1e-06) &&
                (Math.Abs(_matrix[1, 1] - 1.0) < 1e-06))
            {
                return false;
            }

            return true;
        }

        public bool IsShearTransform()
        {
            // Compares magnitudes rounded to five decimals: a rotation has equal absolute cosines
            // and sines and gives false, while diagonal (2,3) gives true.
            if ((Math.Round(Math.Abs(_matrix[0, 0]) - Math.Abs(_matrix[1, 1]), 5) != 0) ||
                (Math.Round(Math.Abs(_matrix[0, 1]) - Math.Abs(_matrix[1, 0]), 5) != 0))
            {
                return true;
            }

            return false;
        }

        public double Resize(double size)
        {
            // Uses only [0,0], which equals the factor for the uniform scales IsResizeTransform
            // accepts.
            return size*_matrix[0, 0];
        }

        public double[,] Data
        {
            get
            {
                return CopyOf(_matrix);
            }
            set
            {
                // An array that does not hold nine elements calls Debugger.Break and throws;
                // accepted data is copied, so the caller's array stays independent.
                if (value.Length != 9)
                {
                    Debugger.Break();
                    throw new ArgumentException("Transform2d data is always 3,3", "value");
                }
                _mInvCache = null;
                _matrix = CopyOf(value);
            }
        }

        static public Transform2d ReadFromFile(string fileName)
        {
            // A missing file, an absent or non-numeric line, or any exception while reading yields
            // null rather than throwing.
            if( !File.Exists(fileName))
            {
                return null;
            }
            var m = new double[3, 3];
            try
            {
                using (var s = new StreamReader(fileName))
                {
                    // Expects nine lines, one number each in row-major order, the layout
                    // WriteToFile produces; lines after the ninth are ignored.
                    for (int row = 0; row < 3; row++)
                    {
                        for (int col = 0; col < 3; col++)
                        {
                            double value;
                            if (!Double.TryParse(s.ReadLine(), out value))
                                return null;
                            m[row, col] = value;
                        }
                    }
                }
                return new Transform2d { Data = m };
            }
            catch
            {
                return null;
            }
        }

        public bool WriteToFile(string fileName)
        {
            try
            {
                using (var s = new StreamWriter(fileName))
                {
                    for (int row = 0; row < 3; row++)
                    {
                        for (int col = 0; col < 3; col++)
                        {
                            // One value per line, row by row, formatted by the writer's default
                            // culture, as TryParse reads it back; any exception makes the method
                            // return false.
                            s.WriteLine(_matrix[row,col]);
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        

        public bool DataEquals(ITransform2d transform, double tolerance = double.Epsilon)
        {
            // Both sides are compared through copies. The default tolerance of double.Epsilon with
            // >= lets only exactly equal entries pass. Loop bounds come from this matrix, so the
            // other Data must be at least 3x3.
            var m1 = Data;
            var m2 = transform.Data;
            for (int i = 0; i < m1.GetLength(0); i++)
            {
                for (int j = 0; j < m1.GetLength(1); j++)
                {
                    if (Math.Abs(m1[i, j] - m2[i, j]) >= tolerance)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public ITransform2d AsReadOnly()
        {
            // The wrapper holds a reference, not a snapshot, so later changes to this instance
            // show through it.
            return new ReadOnlyTransform2d(this);
        }
        
        public void Set(ITransform2d tm)
        {
            // A concrete Transform2d gives a direct matrix copy and its cached inverse. Any other
            // implementation is read through Data and the cache is dropped. The push stack is
            // never copied.
            var t = tm as Transform2d;
            if (t != null)
            {
                _mInvCache = t._mInvCache;
                _matrix = CopyOf(t._matrix);
            }
            else
            {
                _mInvCache = null;
                _matrix = tm.Data;
            }
        }

        protected ITransform2d InverseTransform
        {
            get
            {
                // The field is read once into a local, so the value checked is the one returned;
                // the built inverse is reused until the matrix changes.
                Transform2d mInvCache;
                if ((mInvCache = _mInvCache) == null)
                {
                    mInvCache = new Transform2d {_matrix = GetInverse()};
                    _mInvCache = mInvCache;
                }

                return mInvCache;
            }
        }

        static private double[,] CopyOf(double[,] tm)
        {
            return (double[,])tm.Clone();
        }

        static private double[,] NewMatrix
        {
            get
            {
                return new double[3, 3];
            }
        }

        public void LoadI()
        {
            _mInvCache = null;
            // A new array is allocated instead of overwriting the old one, because PushI has just
            // put the old array on the stack.
            _matrix = NewMatrix;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    _matrix[j, i] = j == i ? 1.0 : 0.0;
                }
            }
        }

        public void Translate(double x, double y)
        {
            Translate(new Point2d(x,y));
        }

        public void Translate(Point2d v)
        {
            PushTranslate(v);
            PreMultiply();
        }

        static public Transform2d Translation(Point2d v)
        {
            var transform = new Transform2d();
            transform.Translate(v);
            return transform;
        }

        public void Rotate(double a)
        {
            PushRotate(a);
            PreMultiply();
        }

        public void Scale(double x, double y)
        {
            Scale(new Point2d(x,y));
        }

        public void Scale(Point2d sz)
        {
            PushScale(sz);
            PreMultiply();
        }

        public void Scale(double s)
        {
            PushScale(s);
            PreMultiply();
        }

        public void PreMultiply()
        {
            // Computes new = top x previous, where top is the popped matrix, so top acts on points
            // last. Example: Translate(5,0) then Scale(2) maps (1,0) to (6,0) and then to (12,0).
            // On an empty stack, Pop returns the current matrix and loads identity, so the result
            // is that matrix.
            double[,] product = NewMatrix;
            double[,] top = Pop();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 3; k++)
                    {
                        sum += top[j, k]*_matrix[k, i];
                    }
                    product[j, i] = sum;
                }
            }
            _mInvCache = null;
            _matrix = CopyOf(product);
        }

        public void PostMultiply()
        {
            // Opposite order, new = previous x top, so the pushed matrix acts first. Example:
            // after Scale(2), PushTranslate((5,0)) and PostMultiply map (1,0) to (6,0) and then to
            // (12,0).
            double[,] product = NewMatrix;
            double[,] top = Pop();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 3; k++)
                    {
                        sum += _matrix[j, k]*top[k, i];
                    }
                    product[j, i] = sum;
                }
            }
            _mInvCache = null;
            _matrix = CopyOf(product);
        }

        public double[,] Pop()
        {
            _mInvCache = null;
            // Returns a copy of the current matrix and restores the one beneath; on an empty stack
            // it falls back to identity rather than throwing.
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
            // Saves the current array and continues on a copy with the same values, so the cached
            // inverse stays valid.
            _stack.Push(_matrix);
            _matrix = CopyOf(_matrix);
        }

        public void PushMatrix(double[,] tm)
        {
            _mInvCache = null;
            _stack.Push(_matrix);
            _matrix = CopyOf(tm);
        }

        public void PushI()
        {
            _stack.Push(_matrix);
            LoadI();
        }

        public void PushTranslate(Point2d v)
        {
            // PushI saves the current matrix and loads identity; only the translation column is
            // then filled.
            PushI();
            _matrix[0, 2] = v.X;
            _matrix[1, 2] = v.Y;
        }

        public void PushRotate(double a)
        {
            PushI();
            // Counter-clockwise for positive a on column vectors: Rotate(pi/2) sends (1,0) to
            // (0,1).
            _matrix[0, 0] = Math.Cos(a);
            _matrix[0, 1] = -Math.Sin(a);
            _matrix[1, 0] = Math.Sin(a);
            _matrix[1, 1] = Math.Cos(a);
        }

        public void PushScale(Point2d sz)
        {
            PushI();
            _matrix[0, 0] = sz.X;
            _matrix[1, 1] = sz.Y;
        }

        public void PushScale(double s)
        {
            PushI();
            _matrix[0, 0] = (_matrix[1, 1] = s);
        }

        public Point2d Transform(double x, double y)
        {
            // w comes from the bottom row and is 1 for the affine matrices the Push helpers build;
            // a zero w gives infinities or NaN instead of an exception.
            double w = _matrix[2, 0] * x + _matrix[2, 1] * y + _matrix[2, 2];
            double x2 = (_matrix[0, 0] * x + _matrix[0, 1] * y + _matrix[0, 2]) / w;
            double y2 = (_matrix[1, 0] * x + _matrix[1, 1] * y + _matrix[1, 2]) / w;
            return new Point2d(x2, y2)/w;
        }

        public Point2d Transform(Point2d pt)
        {
            double w = _matrix[2, 0] * pt.X + _matrix[2, 1] * pt.Y + _matrix[2, 2];
            double x = (_matrix[0, 0] * pt.X + _matrix[0, 1] * pt.Y + _matrix[0, 2]) / w;
            double y = (_matrix[1, 0] * pt.X + _matrix[1, 1] * pt.Y + _matrix[1, 2]) / w;
            return new Point2d(x, y)/w;
        }

        public Line2d Transform(Point2d pt, double angle)
        {
            // A second point one unit along angle is mapped too, so the returned line carries the
            // transformed direction as well as the point.
            var pt2 = pt + new Point2d(Math.Cos(angle), Math.Sin(angle), 1.0);
            pt2 = Transform(pt2);
            pt = Transform(pt);
            return new Line2d(pt, pt2);
        }

        public IEnumerable<Point2d> Transform(IEnumerable<Point2d> pts)
        {
            // Evaluated lazily; a null sequence yields nothing instead of throwing.
            if (pts != null)
            {
                foreach (var pt in pts)
                {
                    yield return Transform(pt);
                }
            }
        }

        public Line2d Transform(Line2d ln)
        {
            return new Line2d(Transform(ln.A), Transform(ln.B));
        }

        public Point2d[] Transform(Point2d[] poly)
        {
            // A null array throws on Length.
            var result = new Point2d[poly.Length];
            for (int i = 0; i < poly.Length; i++)
            {
                result[i] = Transform(poly[i]);
            }
            return result;
        }

        public double Determinate()
        {
            double det = 0;
            for (int i = 0; i < 3; i++)
            {
                // Expands along row 0 with the other columns taken cyclically, (i+1, i+2) mod 3,
                // which builds the alternating sign into the order. Example: identity gives 1*(1*1
                // - 0*0) = 1.
                det += _matrix[0, i] * Det2x2(_matrix[1, (i + 1)%3], _matrix[1, (i + 2)%3], _matrix[2, (i + 1)%3],
                                              _matrix[2, (i + 2)%3]);
            }
            return det;
        }

        private double[,] GetInverse()
        {
            double[,] inverse = NewMatrix;
            // Each entry is the cyclic 2x2 minor for row i and column j, stored transposed at [j,
            // i] and divided by the determinant; the cyclic order already supplies the cofactor
            // sign. A zero determinant gives infinite or NaN entries, not an exception.
            double det = Determinate();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    inverse[j, i] = Det2x2(i, j) / det;
                }
            }
            return inverse;
        }

        public void Inverse()
        {
            // With a cached inverse the two swap roles: the cached values become current and the
            // old matrix becomes the cache, so a second call restores the original without
            // recomputing.
            if (_mInvCache != null)
            {
                var result = _matrix;
                _matrix = CopyOf(_mInvCache._matrix);
                _mInvCache = new Transform2d { _matrix = result };
                return;
            }
            var inverse = GetInverse();
            // Otherwise the old array moves into the cache and the freshly computed inverse
            // becomes current.
            _mInvCache = new Transform2d { _matrix = _matrix };
            _matrix = inverse;
        }

        static private double Det2x2(double a, double b, double c, double d)
        {
            return a * d - b * c;
        }

        private double Sub2x2(int i, int j, int row, int col)
        {
            // Offsets i+1+row and j+1+col wrapped mod 3 select the 2x2 block that leaves out row i
            // and column j.
            return _matrix[(i + 1 + row) % 3, (j + 1 + col) % 3];
        }

        private double Det2x2(int i, int j)
        {
            return Det2x2(Sub2x2(i, j, 0, 0), Sub2x2(i, j, 1, 0),Sub2x2(i, j, 0, 1), Sub2x2(i, j, 1, 1));
        }
    }

    /// <summary>
    /// Read-only view: it forwards every query to the wrapped Transform2d and exposes Data without
    /// a setter, but it still reflects later changes made to the owner.
    /// </summary>
    internal class ReadOnlyTransform2d : ITransform2d
    {
        private readonly Transform2d _owner;

        public ReadOnlyTransform2d(Transform2d owner)
        {
            _owner = owner;
        }

        public Point2d Transform(double x, double y)
        {
            return _owner.Transform(x, y);
        }

        public Point2d Transform(Point2d pt)
        {
            return _owner.Transform(pt);
        }

        public Line2d Transform(Point2d pt, double angle)
        {
            return _owner.Transform(pt, angle);
        }

        public IEnumerable<Point2d> Transform(IEnumerable<Point2d> pts)
        {
            return _owner.Transform(pts);
        }

        public Line2d Transform(Line2d ln)
        {
            return _owner.Transform(ln);
        }

        public Point2d[] Transform(Point2d[] poly)
        {
            return _owner.Transform(poly);
        }

        public double Determinate()
        {
            return _owner.Determinate();
        }

        public bool IsResizeTransform()
        {
            return _owner.IsResizeTransform();
        }

        public bool IsScaleTransform()
        {
            return _owner.IsScaleTransform();
        }

        public bool IsShearTransform()
        {
            return _owner.IsShearTransform();
        }

        public double Resize(double size)
        {
            return _owner.Resize(size);
        }

        public double[,] Data { get { return _owner.Data; } }

        public bool DataEquals(ITransform2d transform, double tolerance = double.Epsilon)
        {
            return _owner.DataEquals(transform, tolerance);
        }
    }
}
