/*
 * Builds the rotation settings' defaults and their version-1 serialization descriptors in the
 * static constructor: the angle, the choice of rotation centre, the explicit centre point and the
 * background-photo flag. Each element links a private field name from the other part of the class
 * to its default and to an XML constant with a reader and a builder. The enum uses the generic
 * ReadAsEnum reader and the point uses ReadAsPoint2d.
 */
using System;

using Quaneren.Core.Geometry;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public partial class RotateToolSettings
    {
        #region Properties

        public static readonly double RotationDefault;
        public static readonly AtomicElement<double> RotationElement;

        public static readonly RotateAbout RotateAboutDefault;
        public static readonly AtomicElement<RotateAbout> RotateAboutElement;

        public static readonly AtomicElement<Point2d> RotateAboutPointElement;

        public static readonly bool IsRotatingBackgroundPhotoDefault;
        public static readonly AtomicElement<bool> IsRotatingBackgroundPhotoElement;

        #endregion

        #region Initialization

        static RotateToolSettings ()
        {
            // The default angle is π/2, about 1.5708.
            RotationDefault = Math.PI / 2.0;

            RotationElement = new AtomicElement<double>

                ("_rotation",

                 RotationDefault,

                 new AtomicVersion<double>
                     (1, RotateToolSettingsXml.Constants.V0001.Rotation,
                      AtomicReader.ReadAsDouble,
                      AtomicBuilder.BuildAsIs));

            // The default centre choice is Bounds, so IsRotatingAboutPoint starts out false.
            RotateAboutDefault = RotateAbout.Bounds;

            RotateAboutElement = new AtomicElement<RotateAbout>

                ("_rotateAbout",

                 RotateAboutDefault,

                 new AtomicVersion<RotateAbout>
                     (1, RotateToolSettingsXml.Constants.V0001.RotateAbout,
                      AtomicReader.ReadAsEnum<RotateAbout>,
                      AtomicBuilder.BuildAsIs));

            // Unlike the other elements, this one takes its default as a delegate. The delegate
            // reads RotateAboutPointDefault, a static property in the other part of the class that
            // returns Point2d.Zero, instead of a stored static field.
            RotateAboutPointElement = new AtomicElement<Point2d>

                ("_rotateAboutPoint",

                 () => RotateAboutPointDefault,

                 new AtomicVersion<Point2d>
                     (1, RotateToolSettingsXml.Constants.V0001.RotateAboutPoint,
                      AtomicReader.ReadAsPoint2d,
                      AtomicBuilder.BuildAsIs));

            IsRotatingBackgroundPhotoDefault = true;

            IsRotatingBackgroundPhotoElement = new AtomicElement<bool>

                ("_isRotatingBackgroundPhoto",

                 IsRotatingBackgroundPhotoDefault,

                 new AtomicVersion<bool>
                     (1, RotateToolSettingsXml.Constants.V0001.IsRotatingBackgroundPhoto,
                      AtomicReader.ReadAsBoolean,
                      AtomicBuilder.BuildAsIs));
        }

        #endregion
    }
}
