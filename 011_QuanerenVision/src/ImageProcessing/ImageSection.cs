/*
 * Pairs a region in canvas coordinates with its pixel rectangle and keeps the latest fiducial
 * processing result, which starts out as the failed result.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Vision.ImageProcessing;

public class ImageSection
{
	public ImageSection( RectangularBounds bounds, System.Drawing.Rectangle pixelBounds )
	{
		_bounds = bounds;
		PixelBounds = pixelBounds;
	}

	public System.Drawing.Rectangle PixelBounds { get; }

	public ProcessedFiducialResult LastProcessingResult
	{
		get => _lastProcessingResult;
		set
		{
			// Storing a result also sets its Section to this object, so the result refers back to
			// its section.
			_lastProcessingResult = value;
			_lastProcessingResult.Section = this;
		}
	}

	public bool CanvasBoundsContain( Point2d point )
	{
		return _bounds.Contains( point );
	}

	// Private variables.
	private readonly RectangularBounds _bounds;
	private ProcessedFiducialResult _lastProcessingResult = ProcessedFiducialResult.FailedResult;
}
