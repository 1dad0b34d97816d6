/*
 * Supplies the transform for perimeter elements, using the same lookup order as the image
 * provider: the system transform file, then the single-device calibration file, then the
 * project-archive transform, then the default. Unlike the image provider, it never flips the Y
 * axis.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Vision.Transforms
{
    public sealed class PerimeterElementsTransformProvider : AffineTransformProvider
    {
        public PerimeterElementsTransformProvider(string projectFileName)
          : base(projectFileName, GetDefaultElementTransform())
        {
        }

        public PerimeterElementsTransformProvider(AffineTransformProvider provider)
            : base(provider, GetDefaultElementTransform())
        {
        }

        public override TransformContainer GetTransform()
        {
            Transform2d transform = null;
            if (System.IO.File.Exists(VisionSystemConstants.SystemTransformPath))
                transform = Transform2d.ReadFromFile(VisionSystemConstants.SystemTransformPath);
            else if (System.IO.File.Exists(Core.CallabexDiscovery.VisionCalibrationManager.GetSingleDeviceCalibrationFileName(VisionSystemConstants.CalibrationFolder)))
                transform = Quaneren.Vision.OpenCVUtilities.CvUtilities.GetAffineTransformFromCalibrationFile(Quaneren.Core.CallabexDiscovery.VisionCalibrationManager.GetSingleDeviceCalibrationFileName(VisionSystemConstants.CalibrationFolder));
            else if (FileTransform != null)
                transform = new Transform2d(FileTransform);
            // A transform that was found is returned unchanged as Success; otherwise the base
            // class yields the default as Default.
            return transform != null ? new TransformContainer(transform, TransformResultType.Success) : base.GetTransform();
        }

        private static ITransform2d GetDefaultElementTransform()
        {
            // The default scales both axes by the same reciprocal of PixelsPerInch, with no Y
            // flip.
            var scale = 1 / VisionSystemConstants.PixelsPerInch;
            var result = new Transform2d();
            result.Scale(scale);
            return result;
        }
    }
}
