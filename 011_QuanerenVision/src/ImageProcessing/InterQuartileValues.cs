/*
 * Holds the first and third quartiles with their spread and builds Tukey fences 1.5 and 3 IQRs
 * beyond them. For example, Q1 10 and Q3 20 give outer fences of -20 and 50.
 */
namespace Quaneren.Vision.ImageProcessing;

internal struct InterQuartileValues
{
	public InterQuartileValues( double iqr, double q1, double q3 )
	{
		Iqr = iqr;
		Q1 = q1;
		Q3 = q3;
	}

	public double Iqr { get; }

	public double Q1 { get; }

	public double Q3 { get; }

	public OutlierFences CalculateOutlierFences()
	{
		double lowerOuterFence = Q1 - Iqr * 3.0;
		double lowerInnerFence = Q1 - Iqr * 1.5;
		double upperInnerFence = Q3 + Iqr * 1.5;
		double upperOuterFence = Q3 + Iqr * 3.0;

		return new OutlierFences( lowerOuterFence, lowerInnerFence, upperInnerFence, upperOuterFence );
	}
}
