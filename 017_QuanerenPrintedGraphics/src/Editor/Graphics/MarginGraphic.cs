/*
 * Builds the render descriptions that preview a margin. The area of the transformed image bounds
 * outside a dragged rectangle is covered by four filled strips, and the rectangle itself is
 * outlined. BuildMarginDescriptions normalises the two drag corners, calls BuildMarginDescription
 * for each strip, and GetRectangleF turns each corner pair into a float rectangle. The caller gets
 * the list back and adds it to the canvas or removes it.
 */
using SharpDX;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging;
using Point2d = Quaneren.Core.Geometry.Point2d;
using RectangleF = SharpDX.RectangleF;
using Point = System.Windows.Point;

namespace Quaneren.PrintedGraphics.Editor.Graphics
{
   public static class MarginGraphic
   {
      public static IReadOnlyCollection<RenderDescription> BuildMarginDescriptions(IEditor editor, Point startPoint, Point endPoint)
      {
         RectangularBounds imageBounds = editor.GetTransformedImageBounds();

         // Corners are normalised so the drag can go in any direction; e.g. start (80,10) and end
         // (20,60) give minX 20, maxX 80, minY 10, maxY 60.
         double minX = System.Math.Min(startPoint.X, endPoint.X);
         double maxX = System.Math.Max(startPoint.X, endPoint.X);
         double maxY = System.Math.Max(startPoint.Y, endPoint.Y);
         double minY = System.Math.Min(startPoint.Y, endPoint.Y);

         // The four strips tile the image bounds around the selection without overlap. Two are
         // full-height: one left of minX and one right of maxX. Between minX and maxX, one strip
         // lies beyond maxY and one below minY.
         List<RenderDescription> renderDescriptions = new List<RenderDescription>()
         {
            BuildMarginDescription(editor, imageBounds.Min, new Point2d(minX, imageBounds.Max.Y)),
            BuildMarginDescription(editor, new Point2d(minX, maxY), new Point2d(maxX, imageBounds.Max.Y)),
            BuildMarginDescription(editor, new Point2d(maxX, imageBounds.Min.Y), imageBounds.Max),
            BuildMarginDescription(editor, new Point2d(minX, imageBounds.Min.Y), new Point2d(maxX, minY))
         };

         // The fifth entry is the selection outline, drawn with the border brush. Unlike the
         // strips, it sets no DrawMethod or ZOrder.
         renderDescriptions.Add(new RenderDescription(new RectangleElement(GetRectangleF(new Point2d(minX, minY), new Point2d(maxX, maxY)), Matrix3x2.Identity, editor.Brushes.Common[GraphicsBrush.MarginBorder]), null));

         return renderDescriptions;
      }

      private static RenderDescription BuildMarginDescription(IEditor editor, Point2d bottomLeft, Point2d topRight)
      {
         int marginBrushId = editor.Brushes.Common[GraphicsBrush.MarginBackground];

         return new RenderDescription(new RectangleElement(GetRectangleF(bottomLeft, topRight), Matrix3x2.Identity, marginBrushId, -1) { DrawMethod = GeometryDrawMethod.Filled }, null) { ZOrder = GraphicsRenderingZOrders.Margin };
      }

      /// <summary>
      /// No clamping happens here: width and height are plain differences, so a corner pair out of
      /// order gives a negative size. For example, (10,20)-(50,80) gives RectangleF(10, 20, 40,
      /// 60).
      /// </summary>
      private static RectangleF GetRectangleF(Point2d bottomLeft, Point2d topRight)
      {
         double width = topRight.X - bottomLeft.X;
         double height = topRight.Y - bottomLeft.Y;
         return new RectangleF((float)bottomLeft.X, (float)bottomLeft.Y, (float)width, (float)height);
      }
   }
}
