/*
 * Supplies the transform that maps camera-picture pixels to drawing units, and prefers a
 * calibrated transform over the default. GetTransform tries the system transform file first, then
 * the single-device calibration file, then the transform that the base constructor read from the
 * project archive. It flips the Y axis of whichever one it finds. When none is found, the base
 * class returns the default transform, which already carries the same Y flip.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Vision.Transforms
{
    /// <summary>
    /// Provide a transform for handling the camera picture.
    /// </summary>    
    public sealed class ImageTransformProvider : AffineTransformProvider
    {
        /// <summary>
        /// Create an instance of a ImageTransformProvider.
        /// </summary>
        /// <param name="projectFileName">The name of the project file.</param>
        public ImageTransformProvider(string projectFileName)
            : base(projectFileName, GetDefaultImageTransform())
        {
        }

        /// <summary>
        /// Create an instance of an ImageTransformProvider.
        /// </summary>
        /// <param name="provider">An AffineTransformProvider.</param>
        public ImageTransformProvider(AffineTransformProvider provider) 
            : base(provider, GetDefaultImageTransform())
        {
        }

        /// <summary>
        /// Success marks a transform that was found, and the base call marks the fallback as
        /// Default, so callers can tell the two apart.
        /// </summary>
        public override TransformContainer GetTransform()
        {
            Transform2d transform = null;
            if (System.IO.File.Exists(VisionSystemConstants.SystemTransformPath))
                transform = Transform2d.ReadFromFile(VisionSystemConstants.SystemTransformPath);
            else if (System.IO.File.Exists(Core.CallabexDiscovery.VisionCalibrationManager.GetSingleDeviceCalibrationFileName(VisionSystemConstants.CalibrationFolder)))
                transform = Quaneren.Vision.OpenCVUtilities.CvUtilities.GetAffineTransformFromCalibrationFile(Quaneren.Core.CallabexDiscovery.VisionCalibrationManager.GetSingleDeviceCalibrationFileName(VisionSystemConstants.CalibrationFolder));
            else if (FileTransform != null)
                transform = new Transform2d(FileTransform);
            if (transform != null)
            {
                // Negating Y here matches the -scale Y factor of the default transform, so every
                // path returns a Y-flipped transform.
                transform.Scale(1, -1);
                return new TransformContainer(transform, TransformResultType.Success);
            }
            return base.GetTransform();
        }

        /// <summary>
        /// The default is a uniform reciprocal of PixelsPerInch with the Y factor negated.
        /// </summary>
        private static ITransform2d GetDefaultImageTransform()
        {
            var scale = 1 / VisionSystemConstants.PixelsPerInch;
            var result = new Transform2d();
            result.Scale(scale, -scale);
            return result;
        }
    }
}
