/*
 * Defines the vision device contract and the types that its capture call uses. PictureType picks
 * lighter, normal or darker output for CapturePicture, which returns an int and takes optional
 * ImageCombiner and ImageCorrector delegates that default to null. A combiner gets deviceCount,
 * parallel arrays of image and calibration file names, an output path and a vertical flag. A
 * corrector gets one calibration file, one image, an output file and a rotate flag. Calibration
 * data is read into a folder with a string-to-bool callback, or saved from one file.
 */
using System;
using System.Threading;

namespace Quaneren.Core.CallabexDiscovery
{

    public enum PictureType
    {
        LighterPicture,
        NormalPicture,
        DarkerPicture
    }

    public delegate int ImageCombiner(int deviceCount, string[] imagePaths, string[] calibrationFileNames,
        string outputImagePath, Boolean vertical);

    public delegate int ImageCorrector(string calibrationFileName,  string imageFileName ,
        string outputFileName, Boolean rotate);

    public interface IVisionSystemDevice : ICallabexUdpDevice
    {
        bool SupportsLighterAndDarkerCmds { get; }

        bool GetCalibrationData(string folderName, Func<string,bool> createTransformFileFunc, CancellationToken? cancellationToken = null);

        bool SaveCalibrationData(string calibrationFileName, CancellationToken? cancellationToken = null);

        int CapturePicture(string imagePath,
                            PictureType pictureType,
                            string calibrationFolder,
                            CancellationToken? cancellationToken = null,
                            ImageCombiner imageCombiner = null,
                            ImageCorrector imageCorrector = null);
        
        bool SendResetCameraSettingsRequest(bool savedSettings = true, CancellationToken? cancellationToken = null);

        int SendRescanLighterDarkerSupportRequest(CancellationToken? cancellationToken = null);

        bool NeedsPostPictureHealthQuery { get; }
    }
}
