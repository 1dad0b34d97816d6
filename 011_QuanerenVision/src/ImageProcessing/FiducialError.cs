using System.Diagnostics;
using Quaneren.Core.Geometry;

namespace Quaneren.Vision.ImageProcessing;

/// <summary>
/// Records one fiducial that failed, holding its PDF location, an optional image location and the
/// kind of failure.
/// </summary>
[DebuggerDisplay( "{DebuggerDisplay,nq}" )]
public struct FiducialError
{
	/// <summary>
	/// Initializes an instance of FiducialError.
	/// </summary>
	/// <param name="location">The PDF location of the error.</param>
	/// <param name="errorType">The type of the error.</param>
	public FiducialError( Point2d location, FiducialErrorType errorType )
	{
		Location = location;
		ErrorType = errorType;
		// The single-location form leaves the mapped location invalid, so callers can tell an
		// error that was never mapped into the image.
		MappedLocation = Point2d.InvalidPoint;
	}

	/// <summary>
	/// Initializes an instance of FiducialError.
	/// </summary>
	/// <param name="location">The PDF location of the error.</param>
	/// <param name="mappedLocation">The mapped location of the error.</param>
	/// <param name="errorType">The type of the error.</param>
	public FiducialError( Point2d location, Point2d mappedLocation, FiducialErrorType errorType )
	{
		Location = location;
		MappedLocation = mappedLocation;
		ErrorType = errorType;
	}

	/// <summary>
	/// Contains the PDF location of the fiducial error.
	/// </summary>
	public readonly Point2d Location;

	/// <summary>
	/// Contains the location of the fiducial error in image coordinates.
	/// </summary>
	public readonly Point2d MappedLocation;

	/// <summary>
	/// Contains the type of the fiducial error.
	/// </summary>
	public readonly FiducialErrorType ErrorType;
}
