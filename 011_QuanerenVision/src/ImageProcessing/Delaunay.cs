/*
 * Reads table coordinates from a comma-separated text file and maps each through a perspective
 * transform into pixel space. It then builds a Delaunay triangulation of the mapped points over
 * the bounds of the input image and writes a copy of the image with each triangle filled in its
 * own colour. The input image name is fixed at construction, and DrawTriangles does all the work
 * in one call. Triangle colours come from three fixed channel tables indexed by triangle number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OpenCvSharp;

namespace Quaneren.Vision.ImageProcessing
{
   class Delaunay
   {
      private readonly string _inputFileName;

      public Delaunay( string inputFileName )
      {
         _inputFileName = inputFileName;
      }

      private static readonly int[] Colors =
      {
         //These colors work better for overlay because they are more dull
         0, 0, 0, 255, 1, 255, 255, 0, 1, 149, 0, 255, 255, 119, 144, 0, 213, 255, 106, 255, 254, 122, 126, 133, 255, 164, 0, 104, 189, 38,
         189, 0, 158, 0, 194, 255, 1, 0, 229, 120, 14, 145, 190, 150, 187, 67, 222, 0, 255, 98, 0, 152, 117, 181, 0, 255, 0, 107, 95, 167,
         165, 255, 0, 232
      };

      private static readonly int[] Colors2 =
      {
         //These colors work better in windows paint application because they are more vibrant
         0, 0, 255, 0, 254, 254, 102, 1, 103, 58, 181, 246, 232, 0, 146, 255, 0, 126, 108, 157, 0, 130, 210, 0, 86, 0, 126, 59, 255, 0, 147,
         23, 142, 68, 159, 163, 255, 84, 254, 49, 161, 203, 112, 232, 0, 44, 116, 198, 2, 0, 156, 82, 177, 255, 120, 65, 57, 130, 78, 64, 210,
         103, 255, 190
      };

      private static readonly int[] Colors3 =
      {
         0, 255, 0, 0, 255, 166, 219, 100, 0, 0, 125, 0, 238, 77, 251, 118, 255, 147, 130, 2, 137, 71, 45, 169, 0, 36, 174, 61, 198, 52, 211,
         185, 0, 21, 140, 116, 208, 71, 111, 130, 76, 208, 153, 138, 136, 0, 255, 255, 229, 14, 143, 255, 68, 0, 255, 110, 95, 104, 173, 87,
         255, 177, 155, 94
      };

      /// <summary>
      /// Each channel comes from its own table at the triangle index modulo that table's length, so
      /// colours repeat once the index passes a table's size.
      /// </summary>
      private static (int B, int G, int R) TriangleColor( int triangleIndex ) =>
         ( Colors[triangleIndex % Colors.Length], Colors3[triangleIndex % Colors3.Length], Colors2[triangleIndex % Colors2.Length] );

      public void DrawTriangles( string pointsFileName, Mat tableToPixelTransform, string imageOutputFileName )
      {
         var points = new List<Point2f>();
         using ( var image = Cv2.ImRead( _inputFileName ) )
         {
            //Read the text file containing x and y values
            using ( var reader = new StreamReader( pointsFileName ) )
            {
               string line;
               while ( ( line = reader.ReadLine() ) != null )
               {
                  // Each line needs at least two comma-separated fields. The first two are parsed
                  // as table X and Y with the current culture, and any further fields are ignored.
                  // A line that fails to parse throws before any image is written.
                  var data = line.Split( ',' );
                  var tableX = float.Parse( data[0] );
                  var tableY = float.Parse( data[1] );

                  var tablePoint = new Point2f( tableX, tableY );

                  // The matrix must be a 3x3 mapping from table coordinates to pixel coordinates,
                  // and it is applied to one point at a time.
                  var point = Cv2.PerspectiveTransform( new[] { tablePoint }, tableToPixelTransform )[0];

                  //Add these points to point vector
                  points.Add( point );
               }
            }

            //Create subdiv2d
            using ( var subdiv = new Subdiv2D() )
            {
               //Insert the points
               subdiv.InitDelaunay( new Rect( 0, 0, image.Width, image.Height ) );
               subdiv.Insert( points );

               //Drawing triangles
               var triangleCount = 0;
               // triangleCount rises by one per triangle, so neighbouring triangles in the list
               // get consecutive colour indices.
               foreach ( var triangle in subdiv.GetTriangleList() )
               {
                  //For every triangle join the dots
                  var ( Blue, Green, Red ) = TriangleColor( triangleCount++ );

                  var triangleContour = new List<Point>();
                  // Each triangle arrives as six floats, three x,y vertex pairs. Stepping j by 2
                  // rounds them into three integer pixel points.
                  for ( var j = 0; j < 6; j += 2 )
                     triangleContour.Add( new Point( (int)Math.Round( triangle[j] ), (int)Math.Round( triangle[j + 1] ) ) );

                  // The fills are drawn directly onto the loaded image, which is then saved under
                  // imageOutputFileName, leaving the input file unchanged.
                  Cv2.FillPoly( image, new List<List<Point>> { triangleContour }, new Scalar( Red, Green, Blue, 10 ) );
               }

               //Write image to new file location
               Cv2.ImWrite( imageOutputFileName, image );
            }
         }
      }
   }
}
