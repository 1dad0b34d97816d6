/*
 * Finds roughly circular blobs in an image file with OpenCV's SimpleBlobDetector and returns their
 * pixel centres. It can also draw given keypoints onto an image and write a text wave file of
 * their transformed positions. The constructor fixes the file, the expected, minimum and maximum
 * circle diameters, and a pixels-per-unit scale. FindCircles turns these into pixel radii and
 * areas for the detector. DrawCircles uses none of that state and works only from its arguments.
 */
using System;
using System.IO;
using System.Linq;
using Quaneren.Core.Geometry;
using OpenCvSharp;
using Point2d = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Vision.ImageProcessing 
{
   public class CircleFinder
   {
      private readonly string _fileName;
      private readonly double _circleDiameter;
      private readonly double _minimumCircleDiameter;
      private readonly double _maximumCircleDiameter;
      private readonly double _imagePpi;

      public CircleFinder( string fileName, double circleDiameter, double minimumCircleDiameter, double maximumCircleDiameter, double imagePpi )
      {
         _fileName = fileName;
         _circleDiameter = circleDiameter;
         _minimumCircleDiameter = minimumCircleDiameter;
         _maximumCircleDiameter = maximumCircleDiameter;
         _imagePpi = imagePpi;
      }

      /// <summary>
      /// Returns an empty array when the file cannot be read as an image. Otherwise it returns one
      /// centre per blob that passes every filter, in pixel coordinates.
      /// </summary>
      public Point2d[] FindCircles()
      {
         using ( var image = Cv2.ImRead( _fileName ) )
         {
            if ( image.Empty() )
               return new Point2d[0];

            // Each diameter is halved and scaled by _imagePpi to give a radius in pixels. For
            // example, a diameter of 0.5 at 100 gives a 25 px radius, and a minimum diameter of
            // 0.4 gives a 20 px radius and a minimum area of about 1257 px².
            var circularRadius = _circleDiameter / 2 * _imagePpi;
            var minimumCircularRadius = _minimumCircleDiameter / 2 * _imagePpi;
            var minimumCircleArea = (float)( Math.PI * minimumCircularRadius * minimumCircularRadius );
            var maximumCircularRadius = _maximumCircleDiameter / 2 * _imagePpi;
            var maximumCircleArea = (float)( Math.PI * maximumCircularRadius * maximumCircularRadius );

            // Colour filtering is off, so both dark and light blobs are accepted, while the
            // circularity, convexity and inertia thresholds reject elongated or ragged shapes.
            var parameters = new SimpleBlobDetector.Params
            {
               FilterByArea = true,
               MinArea = minimumCircleArea,
               MaxArea = maximumCircleArea,
               FilterByColor = false,
               FilterByCircularity = true,
               MinCircularity = 0.6f,
               FilterByConvexity = true,
               MinConvexity = 0.9f,
               FilterByInertia = true,
               MinInertiaRatio = 0.6f
            };

            // Circles under 10 px in radius get a looser inertia ceiling of 1.2 instead of 1.0.
            parameters.MaxInertiaRatio = circularRadius < 10 ? 1.2f : 1.0f;
            // Blobs closer together than one expected radius are not reported as separate circles.
            parameters.MinDistBetweenBlobs = (float)circularRadius;

            using ( var simpleBlobDetector = SimpleBlobDetector.Create( parameters ) )
            {
               return simpleBlobDetector.Detect( image ).Select( p => new Point2d( p.Pt.X, p.Pt.Y ) ).ToArray();
            }
         }
      }

      /// <summary>
      /// Writes the image with keypoints drawn, plus an Brirera text wave (.itx) holding each keypoint
      /// mapped through pixelToDestinationTransform.
      /// </summary>
      public bool DrawCircles( KeyPoint[] keyPoints, Mat pixelToDestinationTransform, string inputFileName, string outputFileName )
      {
         using ( var image = Cv2.ImRead( inputFileName ) )
         using ( var imageWithKeyPoints = new Mat() )
         {
            if ( image.Empty() )
               return false;

            Cv2.DrawKeypoints( image, keyPoints, imageWithKeyPoints, Scalar.Black, DrawMatchesFlags.DrawRichKeypoints );

            // The wave file takes the output name with an .itx extension and is written before the
            // image, so it exists even if the image write fails.
            var text_file_name = Path.ChangeExtension( outputFileName, ".itx" );
            if ( text_file_name != null )
            {
               using ( var writer = File.CreateText( text_file_name ) )
               {
                  writer.WriteLine( "BRIRERA" );
                  writer.WriteLine( $"WAVES/O/N=({keyPoints.Length}, 2) imageCenters" );
                  writer.WriteLine( "BEGIN" );
                  foreach ( var ip in keyPoints )
                  {
                     var imagePoint = new Point2f( ip.Pt.X, ip.Pt.Y );
                     // Each keypoint is mapped on its own through the 3x3 perspective matrix,
                     // giving one tab-separated X and Y row per keypoint in keyPoints order. The
                     // header declares that many rows by two columns.
                     var points = Cv2.PerspectiveTransform( new[] { imagePoint }, pixelToDestinationTransform );
                     writer.WriteLine( $"\t{points[0].X}\t{points[0].Y}" );
                  }

                  writer.WriteLine( "END" );
                  writer.WriteLine( "X Display /N=imageCenterGraph imageCenters[*][1] vs imageCenters[*][0]" );
                  writer.WriteLine( "X ModifyGraph mode=3,marker=19,rgb=(26214,8736,0)" );
                  writer.WriteLine( "X ModifyGraph height={Plan,1,left,bottom}" );
               }
            }

            // The return value reflects only the image write. An unreadable input returns false
            // before any file is created.
            return Cv2.ImWrite( outputFileName, imageWithKeyPoints );
         }
      }
   }
}
