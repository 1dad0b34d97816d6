/*
 * Helpers that bridge OpenCV matrices and points with the application's geometry types, read
 * calibration data from OpenCV file storage, and build a check image of four location markers.
 * CreateFoundMarkerImage first calls CreateMarkerFinderForCalibrationImage. That method undistorts
 * and deskews the source image with the calibration file, writes the result to the output path and
 * finds markers there. CreateFoundMarkerImage then rereads that file, cuts a tile around each of
 * markers 0 to 3, arranges them two by two, enlarges the mosaic and overwrites the same output
 * path. The other members are independent conversions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Vision.ImageProcessing;
using OpenCvSharp;
using Point2d = Quaneren.Core.Geometry.Point2d;
using RectangularBounds = Quaneren.Core.Geometry.RectangularBounds;

namespace Quaneren.Vision.OpenCVUtilities
{
   public static class CvUtilities
   {
      /// <summary>
      /// Accepts only a 2x3 or 3x3 matrix of single-channel doubles or floats, and anything else
      /// yields a default Transform2d. Float elements are widened to double.
      /// </summary>
      public static Transform2d TransformFromMat( Mat cvTransform )
      {
         if ( cvTransform.Rows != 2 && cvTransform.Rows != 3 || cvTransform.Cols != 3 ||
              ( cvTransform.Type() != MatType.CV_64F && cvTransform.Type() != MatType.CV_32F ) )
            return new Transform2d();

         var result = new Transform2d();
         var data = new double[3, 3];

         for ( var r = 0; r < cvTransform.Rows; r++ )
         {
            for ( var c = 0; c < 3; c++ )
               data[r, c] = cvTransform.Type() == MatType.CV_64F ? cvTransform.At<double>( r, c ) : cvTransform.At<float>( r, c );
         }

         // A 2x3 affine matrix is completed with the row 0, 0, 1, so the stored data is always a
         // full 3x3 homogeneous matrix.
         if ( cvTransform.Rows == 2 )
         {
            data[2, 0] = 0;
            data[2, 1] = 0;
            data[2, 2] = 1;
         }

         result.Data = data;

         return result;
      }

      public static IEnumerable<Point2f> ConvertPointsToOpenCv( IEnumerable<Point2d> points )
      {
         // Conversion is deferred: points are narrowed to float only when the sequence is
         // enumerated.
         return points.Select( p => p.ToPoint2F() );
      }

      public static Point2f ToPoint2F( this Point2d point )
      {
         return new Point2f( (float)point.X, (float)point.Y );
      }

      /// <summary>
      /// Returns width as X and height as Y, or Point2d.InvalidPoint when the file cannot be read
      /// as an image.
      /// </summary>
      public static Point2d ImageSizeInPixels( string imageFileName )
      {
         using ( var image = Cv2.ImRead( imageFileName ) )
            return image.Empty() ? Point2d.InvalidPoint : new Point2d( image.Width, image.Height );
      }

      /// <summary>
      /// Treats each column of a double matrix with at least three rows as a homogeneous point (x,
      /// y, w) and divides through by w in place. For example, the column (4, 6, 2) becomes (2, 3,
      /// 1). A w of zero gives infinite or NaN values.
      /// </summary>
      public static void NormalizeMatrix( Mat m )
      {
         var indexer = m.GetGenericIndexer<double>();

         for ( var i = 0; i < m.Cols; i++ )
         {
            var u = indexer[0, i] / indexer[2, i];
            var v = indexer[1, i] / indexer[2, i];
            indexer[0, i] = u;
            indexer[1, i] = v;
            indexer[2, i] = 1;
         }
      }

      /// <summary>
      /// Returns a default Transform2d when the file cannot be opened, the affine_transform entry
      /// is empty, or reading throws. Otherwise the entry goes through TransformFromMat, so it must
      /// be 2x3 or 3x3.
      /// </summary>
      public static Transform2d GetAffineTransformFromCalibrationFile( string calibrationFilePath )
      {
         var result = new Transform2d();

         try
         {
            using ( var fileStorage = new FileStorage( calibrationFilePath, FileStorage.Modes.Read ) )
            {
               if ( fileStorage.IsOpened() )
               {
                  var affineMat = fileStorage["affine_transform"].ReadMat();

                  if ( !affineMat.Empty() )
                     result = TransformFromMat( affineMat );
               }
            }
         }
         catch
         {
            // just ignore it do not use transform inside file if error occur during its reading
         }

         return result;
      }

      /// <summary>
      /// Returns null in any of these cases: the image or calibration file cannot be read;
      /// deskew_matrix, camera_matrix, distortion_coefficients or deskewed_image_size is missing;
      /// or any of marker ids 0, 1, 2 and 3 is not found.
      /// </summary>
      private static MarkerFinder CreateMarkerFinderForCalibrationImage( string imageFileName, string calibrationFileName, string outputFileName )
      {
         var markerFinder = new MarkerFinder( outputFileName, outputFileName );

         using ( var mImg = Cv2.ImRead( imageFileName ) )
         using ( var fs = new FileStorage( calibrationFileName, FileStorage.Modes.Read ) )
         {
            if ( mImg.Empty() || !fs.IsOpened() )
               return null;
            using ( var deskewMat = fs["deskew_matrix"]?.ReadMat() )
            using ( var cameraMatrix = fs["camera_matrix"]?.ReadMat() )
            using ( var distCoeffs = fs["distortion_coefficients"]?.ReadMat() )
            {
               if ( deskewMat == null
                    || cameraMatrix == null
                    || distCoeffs == null )
               {
                  return null;
               }

               var outputMat = new Mat( mImg.Size(), mImg.Type() );
               var optimalSize = fs["deskewed_image_size"]?.ReadSize();

               if ( !optimalSize.HasValue )
                  return null;

               // Lens distortion is removed first, and then the deskew matrix warps the result
               // into the size stored in the calibration file.
               Cv2.Undistort( mImg, outputMat, cameraMatrix, distCoeffs );

               using ( var deskewedOutputMat = new Mat( optimalSize.Value, outputMat.Type() ) )
               {
                  Cv2.WarpPerspective( outputMat, deskewedOutputMat, deskewMat, optimalSize.Value, InterpolationFlags.Linear );

                  // FindMarkers runs only after the deskewed image is written to outputFileName,
                  // the path the finder was constructed with.
                  Cv2.ImWrite( outputFileName, deskewedOutputMat );

                  markerFinder.FindMarkers();

                  if ( markerFinder.MarkerIds.IndexOf( 0 ) < 0 ||
                       markerFinder.MarkerIds.IndexOf( 1 ) < 0 ||
                       markerFinder.MarkerIds.IndexOf( 2 ) < 0 ||
                       markerFinder.MarkerIds.IndexOf( 3 ) < 0 )
                     return null;
               }
            }
         }

         return markerFinder;
      }

      public static bool CreateFoundMarkerImage( string imageFileName, string calibrationFileName, string outputFileName )
      {
         var markerFinder = CreateMarkerFinderForCalibrationImage( imageFileName, calibrationFileName, outputFileName );
         if ( markerFinder == null )
            return false;

         var result = false;

         // The deskewed image from the finder step is reread from outputFileName, and the mosaic
         // later overwrites that file.
         using ( var img = Cv2.ImRead( outputFileName ) )
         {
            if ( img.Empty() )
               return false;

            var bounds = new List<RectangularBounds>();
            var maxWidth = 0;
            var maxHeight = 0;

            // MarkerCorners is indexed by each id's position in MarkerIds, so corner sets match
            // ids 0 to 3 whatever order they were detected in. Every tile gets the largest
            // inflated width and height among the four markers.
            for ( var index = 0; index < 4; index++ )
            {
               var indexOfMarker = markerFinder.MarkerIds.IndexOf( index );
               var b = new RectangularBounds( markerFinder.MarkerCorners[indexOfMarker].Select( p => new Point2d( p.X, p.Y ) ) );
               b = b.Inflate( new Point2d( 10, 10 ) );
               bounds.Add( b );

               maxWidth = Math.Max( (int)Math.Ceiling( b.Width ), maxWidth );
               maxHeight = Math.Max( (int)Math.Ceiling( b.Height ), maxHeight );
            }

            // The margin is 36 percent of the widest marker, rounded up. For example, a maxWidth
            // of 100 gives a margin of 36 and a tile width of 136, and with a maxHeight of 90 the
            // mosaic is 272 by 180 pixels.
            var boundaryRectangle = (int)Math.Ceiling( maxWidth * 0.36 );
            var width = maxWidth + boundaryRectangle;
            const int markerScale = 2500; //Number of pixels after image is zoomed

            using ( var newImage = new Mat( new Size( width * 2, maxHeight * 2 ), img.Type() ) )
            {
               //Arrange and zoom image to start with UL marker. 
               var boundsIndex = 0;
               // Columns are the outer loop, so markers 0 and 1 fill the left column from top to
               // bottom and markers 2 and 3 fill the right column.
               for ( var cols = 0; cols < 2; cols++ )
               {
                  for ( var rows = 0; rows < 2; rows++ )
                  {
                     var b = bounds[boundsIndex++];
                     var left = (int)( Math.Min( b.BottomLeft().X, b.TopLeft().X ) - boundaryRectangle );
                     left = Math.Max( 0, Math.Min( left, img.Width - width ) );
                     var bottom = (int)Math.Max( b.TopLeft().Y, b.TopRight().Y );
                     bottom = Math.Min( img.Height, Math.Max( bottom, maxHeight ) );
                     // Each tile ends at the lower of the marker's top corners and begins the
                     // margin to the left of its left edge; a marker close to the image border
                     // has its region shifted so it stays inside the image.
                     newImage[rows * maxHeight, maxHeight * ( rows + 1 ), cols * width, width * ( cols + 1 )] = img[bottom - maxHeight, bottom, left, left + width];
                  }
               }

               // The factor is the whole number of times the mosaic width fits into 2500 pixels,
               // and never less than 1. With a tile width of 136 the mosaic is 272 wide, 2500 /
               // 272 is about 9.19, and the factor is 9.
               var zoomFactor = Math.Max( 1, (int)Math.Floor( (double)markerScale / ( width * 2 ) ) );

               // The resize target is the mosaic's full width and height times the factor.
               var size = new Size( width * 2 * zoomFactor, maxHeight * 2 * zoomFactor );
               Cv2.Resize( newImage, newImage, size );

               //Draw a line in between every marker to indicate proper alignment
               newImage[maxHeight * zoomFactor - 2, maxHeight * zoomFactor + 2, 0, width * 2 * zoomFactor]
                  .SetTo( Scalar.Black );
               // Black bands four pixels wide run along the horizontal and vertical midlines of
               // the zoomed mosaic, separating the four tiles.
               newImage[0, maxHeight * 2 * zoomFactor, width * zoomFactor - 2, width * zoomFactor + 2].SetTo( Scalar.Black );

               // The method's result is only whether this final write succeeds.
               result = Cv2.ImWrite( outputFileName, newImage );
            }
         }

         return result;
      }
   }
}
