/*
 * Represents a right-handed orthonormal frame in 3D: an origin plus three unit axis vectors, with
 * lazily built 4x4 matrices that map local coordinates to world (FromAxis) and back (ToAxis).
 * Every change to the origin or axes goes through InvalidateBasisChange. That method drops both
 * cached matrices and raises BasisChangeInvalidated. The forward matrix is rebuilt from the
 * current fields on next use, and the inverse is derived from a copy of it.
 */
using System;
using System.Diagnostics;

namespace Quaneren.Core.Geometry
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Axis3d
    {
        private Point3d _origin;
        private Point3d _vX;
        private Point3d _vY;
        private Point3d _vZ;
        /// <summary>
        /// Cached local-to-world matrix and its inverse; null means stale and triggers a rebuild on
        /// demand, and neither is serialized.
        /// </summary>
        [NonSerialized] private Transform3d _tm;
        [NonSerialized] private Transform3d _tmInverse;

        public Axis3d()
        {
            _origin = new Point3d();
            _vX = new Point3d(1, 0, 0);
            _vY = new Point3d(0, 1, 0);
            _vZ = new Point3d(0, 0, 1);
        }

        public Point3d UnitX { get { return _vX; } }
        public Point3d UnitY { get { return _vY; } }
        public Point3d UnitZ { get { return _vZ; } }
        public Point3d Origin { get { return _origin; }
            set
            {
                // A value within 1e-12 of the current origin, by IsCloseEnough, is ignored, so no
                // cache reset or event happens.
                if (!_origin.IsCloseEnough(value, 1e-12))
                {
                    _origin = value;
                    InvalidateBasisChange();
                }
            }
        }

        public Axis3d Clone()
        {
            // Cached matrices are copied into new Transform3d objects so the clone never shares
            // them; event subscribers are not carried over to the new instance.
            var result = new Axis3d {_origin = _origin};
            if (_tm != null)
            {
                result._tm = new Transform3d();
                result._tm.Set(_tm);
            }
            else
            {
                result._tm = null;
            }

            if (_tmInverse != null)
            {
                result._tmInverse = new Transform3d();
                result._tmInverse.Set(_tmInverse);
            }
            else
            {
                result._tmInverse = null;
            }

            result._vX = _vX;
            result._vY = _vY;
            result._vZ = _vZ;
            
            return result;
        }

        public void Set(Axis3d ax)
        {
            _origin = ax._origin;
            _vX = ax._vX;
            _vY = ax._vY;
            _vZ = ax._vZ;
            InvalidateBasisChange();
        }

        public void Set(Point3d vX, double thetaY)
        {
            _vX = vX.Unit();
            _vY = _vX;
            // Y starts as the unit X direction and is rotated by the measured angles, a quarter
            // turn about Z and thetaY about X, then by the measured angles again in reverse order;
            // Z is then X cross Y.
            double angleZ = Math.Atan2(_vY.X, _vY.Y);
            _vY = _vY.RotateZ(-angleZ);
            double angleY = Math.Atan2(_vY.Z, _vY.X);
            _vY = _vY.RotateY(-angleY);
            _vY = _vY.RotateZ(Math.PI / 2);
            _vY = _vY.RotateX(thetaY);
            _vY = _vY.RotateY(angleY);
            _vY = _vY.RotateZ(angleZ);
            _vZ = _vX.Cross(_vY);
            InvalidateBasisChange();
        }

        public void Set(Point3d vX, Point3d vY)
        {
            // X is normalized, Z is the unit cross of X with vY, and Y is rebuilt as Z cross X, so
            // vY only picks the plane. Example: vX (2,0,0), vY (1,1,0) give X (1,0,0), Z (0,0,1),
            // Y (0,1,0).
            _vX = vX;
            _vX = _vX.Unit();
            _vZ = _vX.Cross(vY);
            _vZ = _vZ.Unit();
            _vY = _vZ.Cross(_vX);
            InvalidateBasisChange();
        }

        /// <summary>
        /// Maps a world point into local coordinates through the cached inverse; FromAxis is the
        /// reverse direction.
        /// </summary>
        public Point3d ToAxis(Point3d pt)
        {
            return InverseBasisChangeCache.Transform(pt);
        }

        public Line3d ToAxis(Line3d ln)
        {
            return InverseBasisChangeCache.Transform(ln);
        }

        public Point3d FromAxis(Point3d pt)
        {
            return BasisChangeCache.Transform(pt);
        }

        public Line3d FromAxis(Line3d ln)
        {
            return BasisChangeCache.Transform(ln);
        }

        public event EventHandler BasisChangeInvalidated;

        private void InvalidateBasisChange()
        {
            _tm = null;
            _tmInverse = null;
            // Copying the delegate to a local keeps a subscriber removed between the null check
            // and the call from causing a null invocation.
            var handler = BasisChangeInvalidated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private Transform3d BasisChangeCache
        {
            get
            {
                if (_tm == null)
                {
                    _tm = new Transform3d();
                    // Translating an identity fills the last column with the origin; columns 0-2
                    // then take the axes, so local (a,b,c) maps to origin + aX + bY + cZ. Example:
                    // origin (1,2,3) with default axes sends (1,0,0) to (2,2,3).
                    _tm.Translate(_origin);
                    double[,] data = _tm.Data;
                    data[0, 0] = UnitX.X;
                    data[0, 1] = UnitY.X;
                    data[0, 2] = UnitZ.X;
                    data[1, 0] = UnitX.Y;
                    data[1, 1] = UnitY.Y;
                    data[1, 2] = UnitZ.Y;
                    data[2, 0] = UnitX.Z;
                    data[2, 1] = UnitY.Z;
                    data[2, 2] = UnitZ.Z;
                    // Data returns a copy, so the edited array has to be written back.
                    _tm.Data = data;
                }
                return _tm;
            }
        }

        private Transform3d InverseBasisChangeCache
        {
            get
            {
                if ((_tmInverse == null))
                {
                    // BasisChange returns a copy, so inverting it in place leaves the forward
                    // cache untouched.
                    _tmInverse = BasisChange();
                    _tmInverse.inverse();
                }
                return _tmInverse;
            }
        }

        public Transform3d BasisChange()
        {
            var tm = new Transform3d();
            tm.Set(BasisChangeCache);
            return tm;
        }

        public void Transform(Transform3d tm)
        {
            // Axis tips are transformed as points offset from the origin and the transformed
            // origin is subtracted, so translation drops out and only the linear part acts on the
            // directions.
            var tx = tm.Transform(_vX + _origin);
            var ty = tm.Transform(_vY + _origin);
            var tz = tm.Transform(_vZ + _origin);
            var torg = tm.Transform(_origin);
            _origin = torg;
            _vX = tx - torg;
            _vY = ty - torg;
            _vZ = tz - torg;
            // Set renormalizes X and rebuilds Y and Z perpendicular to it, discarding any scale or
            // shear from the matrix, and invalidates the caches.
            Set(_vX, _vY);
        }
    }
}
