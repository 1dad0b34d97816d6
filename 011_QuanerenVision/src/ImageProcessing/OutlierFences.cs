/*
 * Carries the four Tukey fence values, from lower outer to upper outer, that InterQuartileValues
 * computes and the outlier search tests offsets against.
 */
namespace Quaneren.Vision.ImageProcessing;

internal struct OutlierFences
{
	public OutlierFences( double lowerOuterFence, double lowerInnerFence, double upperInnerFence, double upperOuterFence )
	{
		LowerOuterFence = lowerOuterFence;
		LowerInnerFence = lowerInnerFence;
		UpperInnerFence = upperInnerFence;
		UpperOuterFence = upperOuterFence;
	}

	public double LowerOuterFence { get; }

	public double LowerInnerFence { get; }

	public double UpperInnerFence { get; }

	public double UpperOuterFence { get; }
}
