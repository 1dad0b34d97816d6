/*
 * Flags point pairs whose image-minus-PDF offset lies far from the rest, and averages the
 * remaining offsets. Missing or invalid image points, and image points past the PDF list, are
 * outliers outright. The others are tested against outer Tukey fences built separately on X and Y
 * offsets. Fewer than three usable pairs gives null indices and an invalid average.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Vision.ImageProcessing;

public static class OutlierProcessor
{
	public static (IReadOnlyList<int> outlierIndices, Point2d averageDiff) FindOutliers( IReadOnlyList<Point2d> pdfPoints, IReadOnlyList<Point2d> imagePoints )
	{
		var points = new List<Point2d>();
		var pointIndices = new List<int>();
		var totalOutliers = new List<int>();

		for ( int i = 0; i < pdfPoints.Count; i++ )
		{
			if ( i >= imagePoints.Count || imagePoints[i] == Point2d.InvalidPoint )
				totalOutliers.Add( i );
			else
			{
				points.Add( imagePoints[i] - pdfPoints[i] );
				pointIndices.Add( i );
			}
		}

		if ( points.Count < 3 ) return ( null, Point2d.InvalidPoint );

		var iqrX = CalculateInterQuartileValues( points.Select( v => v.X ) );
		var fencesX = iqrX.CalculateOutlierFences();

		var iqrY = CalculateInterQuartileValues( points.Select( v => v.Y ) );
		var fencesY = iqrY.CalculateOutlierFences();

		int count = 0;
		var sum = Point2d.Zero;

		for ( int i = 0; i < points.Count; i++ )
		{
			if ( points[i].X < fencesX.LowerOuterFence || points[i].X > fencesX.UpperOuterFence ||
				 points[i].Y < fencesY.LowerOuterFence || points[i].Y > fencesY.UpperOuterFence )
			{
				totalOutliers.Add( pointIndices[i] );
				continue;
			}

			sum += points[i];
			count++;
		}

		for ( int i = pdfPoints.Count; i < imagePoints.Count; i++ )
			totalOutliers.Add( i );

		var averageDiff = sum / count;

		return ( totalOutliers, averageDiff );
	}

	private static InterQuartileValues CalculateInterQuartileValues( IEnumerable<double> values )
	{
		var sortedValues = values.OrderBy( d => d ).ToList();

		int middle = sortedValues.Count / 2;

		double left, right;
		// Quartiles are medians of the lower and upper halves. With 8 values, middle is 4 (even),
		// so Q1 averages zero-based items 1 and 2 and Q3 items 5 and 6. With 6 values, middle is 3
		// (odd), so Q1 is item 1 and Q3 item 4.
		if ( middle % 2 == 1 )
		{
			int index = middle / 2;
			left = sortedValues[index];
			right = sortedValues[sortedValues.Count - index - 1];
		}
		else
		{
			int internalIndex = middle / 2 - 1;
			left = ( sortedValues[internalIndex] + sortedValues[internalIndex + 1] ) / 2.0;
			right = ( sortedValues[sortedValues.Count - internalIndex - 2] + sortedValues[sortedValues.Count - internalIndex - 1] ) / 2.0;
		}

		return new InterQuartileValues( right - left, left, right );
	}
}
