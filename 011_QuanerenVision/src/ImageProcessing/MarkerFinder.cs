/*
 * Detects ArUco markers from the predefined 4x4, 50-marker dictionary in a colour image. It stores
 * their corners and ids, and writes a copy of the image with the detections outlined in crimson.
 * MarkerCorners and MarkerIds stay null until FindMarkers has run.
 */
using OpenCvSharp;
using OpenCvSharp.Aruco;

namespace Quaneren.Vision.ImageProcessing;

public class MarkerFinder
{
	public string OutputFileName { get; }

	public Point2f[][] MarkerCorners { get; private set; }

	public int[] MarkerIds { get; private set; }

	public MarkerFinder( string inputFileName, string outputFileName )
	{
		_inputFileName = inputFileName;
		OutputFileName = outputFileName;
	}

	public int? FindMarkers()
	{
		bool outputSuccessful;
		int foundMarkerCount;

		using ( var imageToProcess = Cv2.ImRead( _inputFileName, ImreadModes.Color ) )
		using ( var markerDictionary = CvAruco.GetPredefinedDictionary( PredefinedDictionaryType.Dict4X4_50 ) )
		{
			var arucoParameters = new DetectorParameters();
			arucoParameters.CornerRefinementMethod = CornerRefineMethod.Contour;
			arucoParameters.CornerRefinementWinSize = 33;
			arucoParameters.CornerRefinementMinAccuracy = 5e-4;

			using var detector = new ArucoDetector( markerDictionary, arucoParameters, new RefineParameters() );
			detector.DetectMarkers( imageToProcess, out var foundCorners, out var foundIds, out _ );

			foundMarkerCount = foundIds.Length;
			// When nothing is found, zero-length arrays are stored instead of the detector's
			// output.
			MarkerCorners = foundMarkerCount > 0 ? foundCorners : new Point2f[0][];
			MarkerIds = foundMarkerCount > 0 ? foundIds : new int[0];

			using var outputMat = imageToProcess.Clone();
			CvAruco.DrawDetectedMarkers( outputMat, foundCorners, foundIds, Scalar.Crimson );

			outputSuccessful = Cv2.ImWrite( OutputFileName, outputMat );
		}

		// The count is returned only if the annotated image was written. A failed write gives null
		// even though the corners and ids are already stored.
		return outputSuccessful ? foundMarkerCount : new int?();
	}

	// private fields
	private readonly string _inputFileName;
}
