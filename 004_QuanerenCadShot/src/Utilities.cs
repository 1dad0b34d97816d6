/*
 * Geometry and pixel helpers. They test containment between polygons and entities, find a
 * representative middle point of an entity, and thin polygons while removing self-crossings. They
 * also move matching items out of a list and reduce a set of containers to the outermost ones. For
 * images, they copy raw pixel bytes and list the index of every border pixel.
 */
using Quaneren.Core;
using Quaneren.Mathematics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.CadShot
{
  static class Utilities
  {
    /// <summary>
    /// Decides from poly2's first vertex alone whether poly2 lies in poly1.
    /// </summary>
    internal static bool InPolygon(this Poly2d poly1, Poly2d poly2)
    {
      return poly1.InPolygon(poly2.First());
    }

    internal static bool InPolygon(this Poly2d poly1, Entity poly2)
    {
      return poly1.InPolygon(Middle(poly2));
    }

    /// <summary>
    /// Curves use their parameter midpoint t=0.5. Continuous entities are flattened into a polygon
    /// and sampled at half their arc length. Anything else falls back to the centre of its MinMax
    /// bounds.
    /// </summary>
    internal static Point2d Middle(Entity entity)
    {
      if (entity is CurvedEntity curved)
      {
        return curved.Curve.AtT(0.5);
      }
      if (entity is ContinuousEntity continuous)
      {
        var poly = new Poly2d(continuous.GetPoly(0.001));
        return poly.PointAtDistance(poly.ArcLength / 2);
      }
      return entity.MinMax.Center;
    }

    /// <summary>
    /// Thins out near about crossing, and filters crossings
    /// </summary>
    internal static Poly2d FilterCrossings(IEnumerable<Point2d> points, double tolerance)
    {
      var poly = new Poly2d(points);
      poly = poly.Thin(tolerance);
      return poly.FilterAllCrossings();
    }

    internal static IEnumerable<T> FilterRemove<T>(IList<T> list, Func<T, bool> predicate)
    {
      var retVal = new List<T>();
      for (var x = 0; x < list.Count; ++x)
      {
        var it = list[x];
        if (predicate(it))
        {
          // Decrementing x makes the loop revisit this index, which now holds the next item;
          // without it, an item right after a removed one would be skipped. Removed items are
          // returned in their original order.
          list.RemoveAt(x--);
          retVal.Add(it);
        }
      }
      return retVal.AsReadOnly();
    }

    /// <summary>
    /// Pairs each container with every other one it contains, using object.Equals so nothing
    /// contains itself. Only pairs whose key is inside no other container are kept. Everything is
    /// lazy, so contains runs again whenever the result is enumerated.
    /// </summary>
    internal static IEnumerable<KeyValuePair<T, IEnumerable<T>>> SortContainment<T>(Func<T, T, bool> contains, IEnumerable<T> containers)
    {
      // for each container in the geometry,
      // if container is contained within the same line as any other line,
      // this is not a cuttable object, so remove
      var relations = containers
        .Select(a => new { 
          a,
          containees = containers.Where(b => !object.Equals(b, a) && contains(a, b))
        })
        .Select(a => new KeyValuePair<T, IEnumerable<T>>(a.a, a.containees));

      return FilterEmptyKeys(relations);
    }

    internal static IEnumerable<KeyValuePair<T, IEnumerable<T>>> FilterEmptyKeys<T>(IEnumerable<KeyValuePair<T, IEnumerable<T>>> relations)
    {
      // Every item that is some container's containee: if A contains B and B contains C, the set
      // is {B, C}, and only A's pair survives.
      var children = new HashSet<T>(Concat(relations.Select(p => p.Value)));

      return relations.Where(p => !children.Contains(p.Key));
    }

    internal static IEnumerable<T> Concat<T>(IEnumerable<IEnumerable<T>> items)
    {
      return items.SelectMany(i => i);
    }

    internal static byte[] GetImageData(System.Windows.Media.Imaging.BitmapSource source)
    {
      var format = source.Format;
      if (format.BitsPerPixel == 1) throw new ArgumentException("Black and white images are not supported.");
      // Bits per row are rounded up to whole bytes: 3 pixels at 24 bits give (72+7)/8 = 9 bytes.
      var stride = (source.PixelWidth * source.Format.BitsPerPixel + 7) / 8;
      var input = new byte[stride * source.PixelHeight];
      source.CopyPixels(input, stride, 0);
      return input;
    }

    /// <summary>
    /// Walks the border once: down the left column, along the bottom row, up the right column, then
    /// back along the top row. For width 3 and height 2 this yields 0, 3, 4, 5, 2, 1, every pixel
    /// exactly once.
    /// </summary>
    internal static IEnumerable<int> EdgeIndexes(int width, int height)
    {
      for (int x = 0, y = 0; y < height - 1; ++y)
        yield return x + y * width;

      for (int x = 0, y = height - 1; x < width - 1; ++x)
        yield return x + y * width;

      for (int x = width - 1, y = height - 1; y > 0; --y)
        yield return x + y * width;

      for (int x = width - 1, y = 0; x > 0; --x)
        yield return x + y * width;
    }
  }
}
