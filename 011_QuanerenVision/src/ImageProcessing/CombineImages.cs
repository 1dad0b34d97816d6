/*
 * Stitches images from several devices into one file, returning 0 on success and 101 on any
 * failure. One device is just re-encoded. Otherwise every image and calibration affine is loaded,
 * each affine is re-expressed relative to device 0, and each image's warped corners are computed.
 * The X or Y path warps images 1 onward so their leftmost or topmost corner sits at zero and
 * records each image's span. It then pastes them onto a black canvas, splitting overlaps at their
 * midpoint, and writes the file.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using OpenCvSharp;
using static System.Math;

namespace Quaneren.Vision.ImageProcessing;

public class CombineImages
{
	public static int Combine(
		int deviceCount,
		string[] imagePaths,
		string[] calibrationFileNames,
		string outputImagePath,
		bool vertical = false )
	{
		if ( deviceCount == 0 ) return FailedToMergeImages;
		// A single device is read and rewritten to the output path; its calibration file is not
		// used.
		if ( deviceCount == 1 ) return SingleImage( imagePaths[0], outputImagePath );

		return MultipleImages( deviceCount, imagePaths, calibrationFileNames, outputImagePath, vertical );
	}

	private static int MultipleImages(
		int deviceCount,
		IReadOnlyList<string> imagePaths,
		IReadOnlyList<string> calibrationFileNames,
		string outputImagePath,
		bool vertical )
	{
		var loadedImages = LoadImages( deviceCount, imagePaths );
		if ( loadedImages == null ) return FailedToMergeImages;

		var loadedTransforms = LoadTransforms( deviceCount, calibrationFileNames );
		if ( loadedTransforms == null ) return FailedToMergeImages;

		// Device 0 is the reference frame and gets the identity, created with T0's element type so
		// later products match. Each other device gets inv(T0)·Ti, mapping its pixels into device
		// 0's pixel coordinates.
		var adjustedTransforms = new List<Mat>( deviceCount ) { Mat.Eye( 3, 3, loadedTransforms[0].Type() ).ToMat() };
		for ( int deviceId = 1; deviceId < deviceCount; deviceId++ )
			adjustedTransforms.Add( ( loadedTransforms[0].Inv() * loadedTransforms[deviceId] ).ToMat() );

		var transformedImageCorners = new List<Mat>( deviceCount );
		for ( int deviceId = 0; deviceId < deviceCount; deviceId++ )
			transformedImageCorners.Add( GetTransformedImageCorners( loadedImages[deviceId], adjustedTransforms[deviceId] ) );

		return vertical
				   ? CombineImagesAlongYAxis( deviceCount, outputImagePath, loadedImages, adjustedTransforms, transformedImageCorners )
				   : CombineImagesAlongXAxis( deviceCount, outputImagePath, loadedImages, adjustedTransforms, transformedImageCorners ); // default is horizontal
	}

	/// <summary>
	/// Device 0 is placed unwarped at x 0. Example: image 0 spans 0–1000 and image 1 spans
	/// 800–1800, so the seam is at 900. Image 0 fills canvas columns 0–900, and image 1 fills
	/// 900–1800 from its own columns 100–1000.
	/// </summary>
	private static int CombineImagesAlongXAxis(
		int deviceCount,
		string outputImagePath,
		IList<Mat> images,
		IList<Mat> imageTransforms,
		IList<Mat> imageCorners )
	{
		var transformedImages = new List<Mat>( deviceCount ) { images[0] };
		var minMaxX = new List<(int minX, int maxX)>( deviceCount ) { ( 0, images[0].Cols ) };

		for ( int imageId = 1; imageId < deviceCount; imageId++ )
			transformedImages.Add( MakeTransformedImageX( images[imageId], imageTransforms[imageId], imageCorners[imageId], minMaxX ) );

		// The canvas width is the last image's right edge, which spans every image only when
		// devices are ordered by increasing x.
		int combinedWidth = minMaxX[deviceCount - 1].maxX;
		int combinedHeight = transformedImages.Select( i => i.Rows ).Max();

		var combinedImage = new Mat( new Size( combinedWidth, combinedHeight ), images[0].Type(), Scalar.All( 0 ) );

		int maxPreviousX = 0;
		for ( int imageId = 0; imageId < deviceCount; imageId++ )
		{
			var transformedImage = transformedImages[imageId];

			int minCurrentX = minMaxX[imageId].minX;
			int maxCurrentX = minMaxX[imageId].maxX;

			int minX = imageId == 0 ? 0 : Max( maxPreviousX, minCurrentX );
			if ( imageId < deviceCount - 1 )
			{
				int minNextX = minMaxX[imageId + 1].minX;
				// The strip ends at the midpoint of the overlap with the next image, or at this
				// image's right edge when they don't overlap. The value carries over as the next
				// strip's start.
				maxPreviousX = maxCurrentX > minNextX ? ( maxCurrentX + minNextX ) / 2 : maxCurrentX;
			}
			else maxPreviousX = maxCurrentX;

			// Column 0 of a warped image sits at minCurrentX on the canvas, so canvas columns are
			// shifted by that amount to index it.
			combinedImage[0, transformedImage.Height, minX, maxPreviousX] = transformedImage[0, transformedImage.Height, minX - minCurrentX, maxPreviousX - minCurrentX];
		}

		return WriteCombinedImage( outputImagePath, combinedImage );
	}

	private static int CombineImagesAlongYAxis(
		int deviceCount,
		string outputImagePath,
		IList<Mat> images,
		IList<Mat> imageTransforms,
		IList<Mat> imageCorners )
	{
		var transformedImages = new List<Mat>( deviceCount ) { images[0] };
		var minMaxY = new List<(int minY, int maxY)>( deviceCount ) { ( 0, images[0].Rows ) };

		for ( int imageId = 1; imageId < deviceCount; imageId++ )
			transformedImages.Add( MakeTransformedImageY( images[imageId], imageTransforms[imageId], imageCorners[imageId], minMaxY ) );

		int combinedHeight = minMaxY[deviceCount - 1].maxY;
		int combinedWidth = transformedImages.Select( i => i.Cols ).Max();

		var combinedImage = new Mat( new Size( combinedWidth, combinedHeight ), images[0].Type(), Scalar.All( 0 ) );

		int maxPreviousY = 0;
		for ( int imageId = 0; imageId < deviceCount; imageId++ )
		{
			var transformedImage = transformedImages[imageId];

			int minCurrentY = minMaxY[imageId].minY;
			int maxCurrentY = minMaxY[imageId].maxY;

			int minY = imageId == 0 ? 0 : Max( maxPreviousY, minCurrentY );
			if ( imageId < deviceCount - 1 )
			{
				int minNextY = minMaxY[imageId + 1].minY;
				maxPreviousY = maxCurrentY > minNextY ? ( maxCurrentY + minNextY ) / 2 : maxCurrentY;
			}
			else maxPreviousY = maxCurrentY;

			combinedImage[minY, maxPreviousY, 0, transformedImage.Width] = transformedImage[minY - minCurrentY, maxPreviousY - minCurrentY, 0, transformedImage.Width];
		}

		return WriteCombinedImage( outputImagePath, combinedImage );
	}

	/// <summary>
	/// Images keep their channels and depth. ImRead returns an empty Mat for an unreadable file,
	/// which makes the whole load return null.
	/// </summary>
	private static List<Mat> LoadImages( int deviceCount, IReadOnlyList<string> imagePaths )
	{
		var retVal = new List<Mat>( deviceCount );

		for ( int i = 0; i < deviceCount; ++i )
		{
			var img = Cv2.ImRead( imagePaths[i], ImreadModes.Unchanged );
			if ( img.Empty() )
				return null;
			retVal.Add( img );
		}

		return retVal;
	}

	private static List<Mat> LoadTransforms( int deviceCount, IReadOnlyList<string> calibrationFileNames )
	{
		var retVal = new List<Mat>( deviceCount );

		for ( int i = 0; i < deviceCount; ++i )
		{
			var mat = AffineTransformFromCalibrationFile( calibrationFileNames[i] );
			if ( mat == null || mat.Empty() )
				return null;
			retVal.Add( mat );
		}

		return retVal;
	}

	/// <summary>
	/// Corners are homogeneous columns (x, y, 1), so the 3x3 transform times this 3x4 matrix gives
	/// rows of warped x, y and w for the four corners.
	/// </summary>
	private static Mat GetTransformedImageCorners( Mat image, Mat imageTransform )
	{
		// compute four corners -- 0,0, 0,Y, X,0, X,Y
		var imageCorners = new double[,]
		{
			{ 0, 0, image.Cols, image.Cols },
			{ 0, image.Rows, 0, image.Rows },
			{ 1, 1, 1, 1 }
		};

		var imageCornersMat = Mat.FromPixelData( 3, 4, MatType.CV_64FC1, imageCorners );
		return imageTransform * imageCornersMat;
	}

	private static Mat MakeTransformedImageX( Mat image, Mat imageTransform, Mat imageCorners, ICollection<(int minX, int maxX)> minMaxX )
	{
		var minVal = new Mat();
		var maxVal = new Mat();
		// Reducing to a single column takes each row's extreme, so element 0 holds the corners' x
		// extreme and element 1 their y extreme.
		Cv2.Reduce( imageCorners, minVal, ReduceDimension.Column, ReduceTypes.Min, -1 );
		Cv2.Reduce( imageCorners, maxVal, ReduceDimension.Column, ReduceTypes.Max, -1 );

		// Both ends are floored: corners at x 799.6 and 1800.4 give the span 799 to 1800, a width
		// of 1001.
		var minX = (int)Floor( minVal.At<double>( 0 ) );
		var maxX = (int)Floor( maxVal.At<double>( 0 ) );
		minMaxX.Add( ( minX, maxX ) );

		int width = maxX - minX;
		var height = (int)Floor( maxVal.At<double>( 1 ) );

		var size = new Size( width, height );

		// create the transform mat
		var matrix = new Mat( new Size( 3, 2 ), imageTransform.Type() );

		// WarpAffine needs the top two rows of the 3x3 transform. Subtracting the unfloored
		// minimum x from the x translation moves the leftmost corner to column 0.
		imageTransform[0, 2, 0, 3].CopyTo( matrix );
		matrix.At<double>( 0, 2 ) -= minVal.At<double>( 0 );

		var imageTransformed = new Mat();
		Cv2.WarpAffine( image, imageTransformed, matrix, size );

		return imageTransformed;
	}

	private static Mat MakeTransformedImageY( Mat image, Mat imageTransform, Mat imageCorners, ICollection<(int minY, int maxY)> minMaxY )
	{
		var minVal = new Mat();
		var maxVal = new Mat();
		Cv2.Reduce( imageCorners, minVal, ReduceDimension.Column, ReduceTypes.Min, -1 );
		Cv2.Reduce( imageCorners, maxVal, ReduceDimension.Column, ReduceTypes.Max, -1 );

		var minY = (int)Floor( minVal.At<double>( 1 ) );
		var maxY = (int)Floor( maxVal.At<double>( 1 ) );
		minMaxY.Add( ( minY, maxY ) );

		int height = maxY - minY;
		var width = (int)Floor( maxVal.At<double>( 0 ) );

		var size = new Size( width, height );

		// create the transform mat

		var matrix = new Mat( new Size( 3, 2 ), imageTransform.Type() );

		imageTransform[0, 2, 0, 3].CopyTo( matrix );
		matrix.At<double>( 1, 2 ) -= minVal.At<double>( 1 );

		var imageTransformed = new Mat();
		Cv2.WarpAffine( image, imageTransformed, matrix, size );

		return imageTransformed;
	}

	private static int WriteCombinedImage( string combinedImagePath, Mat combinedImage )
	{
		try
		{
			return !Cv2.ImWrite( combinedImagePath, combinedImage ) ? FailedToMergeImages : GoodStatus;
		}
		catch
		{
			return FailedToMergeImages;
		}
	}

	private static int SingleImage( string deviceImagePath, string outputImagePath )
	{
		using var image = Cv2.ImRead( deviceImagePath, ImreadModes.Unchanged );

		return ( image.Empty() )
				   ? FailedToMergeImages
				   : WriteCombinedImage( outputImagePath, image );
	}

	/// <summary>
	/// Reads the "affine_transform" node and accepts only three columns. A three-row matrix is
	/// returned as is. Otherwise it is written into rows 0–1 of a 3x3 identity, giving a 2x3 affine
	/// the bottom row 0 0 1. An unopened file, a missing node or another column count gives null.
	/// </summary>
	private static Mat AffineTransformFromCalibrationFile( string calibrationFilePath )
	{
		using var cfgFile = new FileStorage( calibrationFilePath, FileStorage.Modes.Read );

		if ( cfgFile.IsOpened() )
		{
			var affineTransform = cfgFile["affine_transform"]?.ReadMat();
			if ( affineTransform != null && !affineTransform.Empty() && affineTransform.Cols == 3 )
			{
				if ( ( affineTransform.Rows == 2 || affineTransform.Cols == 3 ) &&
					 ( affineTransform.Rows == 3 ) )
				{
					return affineTransform;
				}

				var matrix = Mat.Eye( 3, 3, affineTransform.Type() ).ToMat();
				matrix[0, 2, 0, 3] = affineTransform;

				return matrix;
			}
		}

		return null;
	}

	// private constants
	private const int GoodStatus = 0;
	/// <summary>
	/// Returned for every failure path; GoodStatus 0 marks success.
	/// </summary>
	private const int FailedToMergeImages = 101;
}
