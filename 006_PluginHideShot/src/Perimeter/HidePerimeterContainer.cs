/*
 * Converts a hide's outline and its grade zones between image pixel coordinates and table
 * coordinates, and bundles outline, zones and paint strokes into one object. Each conversion picks
 * its math from the TransformContainer's Result: Success flips Y against the image height, Default
 * applies no flip, and any other value throws. Outline points are plain pixel positions, while
 * zone points are measured from the image centre, so the zone methods add or subtract half the
 * image width and height around the transform. The pixel-direction methods apply the inverse of
 * the same transform and undo each step of the table-direction methods in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Presentation.Core.Data;
using Plugin.HideShot.Editor;
using Image = System.Drawing.Image;

namespace Plugin.HideShot.Perimeter
{
    /// <summary>
    /// Holds the results for one hide; the static conversion methods below use none of its instance
    /// state.
    /// </summary>
    public class HidePerimeterContainer
    {
        /// <summary>
        /// Stores the three collections exactly as passed, with no copying and no null checks, so
        /// later changes made through a caller's IList show through QualityZones and Paints.
        /// </summary>
        public HidePerimeterContainer(IReadOnlyList<Point2d> hidePerimeter, IList<QualityZone> qualityZones,
                                      IList<PaintStroke>     paints)
        {
            HidePerimeter = hidePerimeter;
            QualityZones  = qualityZones;
            Paints        = paints;
        }

        public IReadOnlyList<Point2d> HidePerimeter { get; }
        public IList<QualityZone>     QualityZones  { get; }
        public IList<PaintStroke>     Paints        { get; }

        /// <summary>
        /// The perimeter uses plain image coordinates, unlike the centre-relative zones. Any
        /// TransformResultType other than Success (a calibrated camera transform, which takes pixels
        /// with Y up) or Default (the plain pixels-per-inch scale) throws ArgumentOutOfRangeException, raised
        /// as the list is built.
        /// </summary>
        public static IReadOnlyList<Point2d> TransformPerimeterToTableLocation(IReadOnlyList<Point2d> perimeter,
                                                                               Image                  image,
                                                                               TransformContainer     affineTransform)
        {
            // The Result switch sits inside the per-point lambda, so it is evaluated for each
            // point; with an empty perimeter it never runs, and an unsupported Result then yields
            // an empty list instead of an exception.
            return perimeter.Select(p =>
                             {
                                 switch (affineTransform.Result)
                                 {
                                     case TransformResultType.Success:
                                         // Calibrated (Success) results: pixel rows count Y downward from the image top, so Y
                                         // is flipped against the image height before
                                         // transforming; on a 300-pixel-high image, y 20 becomes
                                         // 280.
                                         return affineTransform.Transform.Transform(new Point2d(p.X,
                                                                                                image.Height - p.Y));
                                     case TransformResultType.Default:
                                         // The Default scale needs no flip, so perimeter points go
                                         // straight through the transform.
                                         return affineTransform.Transform.Transform(p);
                                     default:
                                         throw new ArgumentOutOfRangeException();
                                 }
                             })
                            .ToList();
        }

        /// <summary>
        /// Reverses TransformPerimeterToTableLocation: each point goes through the inverted
        /// transform first and only then is Y flipped back, the opposite order from the table
        /// direction; the same Result rules apply, including the ArgumentOutOfRangeException.
        /// </summary>
        public static IReadOnlyList<Point2d> TransformPerimeterToPixelLocation(IReadOnlyList<Point2d>  perimeter,
                                                                               Image                   image,
                                                                               TransformContainer      affineTransform)
        {
            // tm is built from the stored transform and inverted once, before the loop, so every
            // point reuses the same inverse.
            var tm = new Transform2d(affineTransform.Transform);
            tm.Inverse();

            return perimeter.Select(p =>
                             {
                                 var transformed = tm.Transform(p);
                                 switch (affineTransform.Result)
                                 {
                                     case TransformResultType.Success:
                                         // Undoes the Success flip after the inverse transform: a
                                         // transformed Y of 280 on a 300-pixel-high image becomes
                                         // 20.
                                         return new Point2d(transformed.X, image.Height - transformed.Y);
                                     case TransformResultType.Default:
                                         return transformed;
                                     default:
                                         throw new ArgumentOutOfRangeException();
                                 }
                             })
                            .ToList();
        }

        /// <summary>
        /// Zone elements hold points relative to the image centre; each point is shifted to
        /// image-origin coordinates, transformed to table space, and the rebuilt polygon is paired
        /// with the element's grade, so QualityZoneElement input comes back as QualityZone output.
        /// </summary>
        public static List<QualityZone> TransformQualityZonesToTableLocations(IEnumerable<QualityZoneElement> zones,
                                                                              Image                           image,
                                                                              TransformContainer              affineTransform)
        {
            return zones.Select(z =>
                        {
                            var zone = new Poly2d(z.Perimeter.Select(p =>
                                                               {
                                                                   switch (affineTransform.Result)
                                                                   {
                                                                       case TransformResultType.Success:
                                                                           // Success shifts by half the image size and flips Y
                                                                           // in one step; on a 400 x 300 image, zone point
                                                                           // (-50, 20) becomes (-50 + 200, 300 - 20 - 150) =
                                                                           // (150, 130) before the transform.
                                                                           return affineTransform.Transform
                                                                                   .Transform(new Point2d(
                                                                                                  p.X +
                                                                                                  image.Width * 0.5,
                                                                                                  image.Height -
                                                                                                  p.Y -
                                                                                                  image.Height * 0.5));
                                                                       case TransformResultType.Default:
                                                                           // The Default scale uses no Y flip but still carry the
                                                                           // centre offset, because zone points are
                                                                           // centre-relative in either mode.
                                                                           return affineTransform.Transform
                                                                                   .Transform(new Point2d(
                                                                                                  p.X +
                                                                                                  image.Width * 0.5,
                                                                                                  p.Y +
                                                                                                  image.Height * 0.5));
                                                                       default:
                                                                           throw new ArgumentOutOfRangeException();
                                                                   }
                                                               }), false);
                            // The polygon is closed before being wrapped; the grade is carried
                            // over unchanged and only the outline is remapped.
                            zone.Close();
                            return new QualityZone(z.Grade, zone);
                        })
                        .ToList();
        }

        /// <summary>
        /// Reverses TransformQualityZonesToTableLocations: each table point goes through the
        /// inverted transform, then the Y flip (Success only) and the centre offset are undone,
        /// giving centre-relative pixel zones.
        /// </summary>
        public static List<QualityZone> TransformQualityZonesToPixelLocations(IEnumerable<QualityZone> zones,
                                                                              Image                    image,
                                                                              TransformContainer       affineTransform)
        {
            var tm = new Transform2d(affineTransform.Transform);
            tm.Inverse();
            return zones.Select(z =>
                        {
                            var zone = new Poly2d(z.Perimeter.Select(p =>
                                                               {
                                                                   var transformed = tm.Transform(p);
                                                                   switch (affineTransform.Result)
                                                                   {
                                                                       case TransformResultType.Success:
                                                                           // Continuing the earlier example, (150, 130) after
                                                                           // the inverse becomes (150 - 200, 300 - 130 - 150) =
                                                                           // (-50, 20), the original zone point.
                                                                           return new Point2d(
                                                                               transformed.X -
                                                                               image.Width * 0.5,
                                                                               image.Height -
                                                                               transformed.Y -
                                                                               image.Height * 0.5);
                                                                       case TransformResultType.Default:
                                                                           // Default only removes the centre offset: (150, 170)
                                                                           // on a 400 x 300 image becomes (-50, 20).
                                                                           return new Point2d(
                                                                               transformed.X -
                                                                               image.Width * 0.5,
                                                                               transformed.Y -
                                                                               image.Height * 0.5);
                                                                       // Any Result other than Success or Default throws
                                                                       // here, once per point.
                                                                       default:
                                                                           throw new ArgumentOutOfRangeException();
                                                                   }
                                                               }), false);
                            zone.Close();
                            return new QualityZone(z.Grade, zone);
                        })
                        .ToList();
        }
    }
}
