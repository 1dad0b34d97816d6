/*
 * Holds the rotation tool's angle, the choice of centre, an explicit centre point and a
 * background-photo flag, and ToolType links them to RotateTool. Stored values go through the
 * inherited Set helper. IsRotatingAboutPoint, RotateAboutX and RotateAboutY are not stored but
 * derived from RotateAbout and RotateAboutPoint, so their changes travel through those two
 * properties.
 */
using System;

using Quaneren.Core.Geometry;


namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class RotateToolSettings
        : EditingToolSettings
    {
        #region Overrides

        public override Type ToolType
        {
            get { return typeof(RotateTool); }
        }

        #endregion

        #region Public Members

        public double Rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                Set(() => Rotation, ref _rotation, value);
            }
        }

        public RotateAbout RotateAbout
        {
            get
            {
                return _rotateAbout;
            }
            set
            {
                Set(() => RotateAbout, ref _rotateAbout, value);

                // IsRotatingAboutPoint has no field or setter of its own, so its change is
                // announced here, after RotateAbout is stored, because the two always change
                // together.
                RaisePropertyChanged(() => IsRotatingAboutPoint);
            }
        }

        public bool IsRotatingAboutPoint
        {
            get
            {
                return (RotateAbout == RotateAbout.Point);
            }
        }

        public static Point2d RotateAboutPointDefault
        {
            get
            {
                return Point2d.Zero;
            }
        }

        public Point2d RotateAboutPoint
        {
            get
            {
                return _rotateAboutPoint;
            }
            set
            {
                Set(() => RotateAboutPoint, ref _rotateAboutPoint, value);
            }
        }

        public double RotateAboutX
        {
            get
            {
                return RotateAboutPoint.X;
            }
            set
            {
                // Point2d is replaced whole and Y is kept: with the point at (3, 4), setting 7
                // gives (7, 4) through the RotateAboutPoint setter and its Set call.
                RotateAboutPoint =  new Point2d (value, RotateAboutPoint.Y);
            }
        }

        public double RotateAboutY
        {
            get
            {
                return RotateAboutPoint.Y;
            }
            set
            {
                // Mirrors RotateAboutX: X is kept and only Y takes the new value.
                RotateAboutPoint = new Point2d (RotateAboutPoint.X, value);
            }
        }

        public bool IsRotatingBackgroundPhoto
        {
            get
            {
                return _isRotatingBackgroundPhoto;
            }
            set
            {
                Set(() => IsRotatingBackgroundPhoto, ref _isRotatingBackgroundPhoto, value);
            }
        }

        #endregion

        #region Fields

        private double _rotation = RotationDefault;
        private RotateAbout _rotateAbout = RotateAboutDefault;
        /// <summary>
        /// The point starts at Point2d.Zero by way of RotateAboutPointDefault.
        /// </summary>
        private Point2d _rotateAboutPoint = RotateAboutPointDefault;

        private bool _isRotatingBackgroundPhoto = IsRotatingBackgroundPhotoDefault;

        #endregion
    }
}
