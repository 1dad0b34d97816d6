/*
 * Transforms a SharpDX rectangle by a 3x2 matrix and returns the axis-aligned rectangle that
 * encloses the four transformed corners.
 */
using SharpDX;
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class Matrix3x2Extensions
    {
        public static RectangleF TransformRectangle(this Matrix3x2 mat, RectangleF rect)
        {
            // The Empty and Infinite sentinel rectangles are returned as they are, without
            // transforming their corners.
            if (rect == RectangleF.Empty)
            {
                return RectangleF.Empty;
            }

            if (rect == RectangleF.Infinite)
            {
                return RectangleF.Infinite;
            }

            var vectors = new List<Vector2>();

            vectors.Add(Matrix3x2.TransformPoint(mat, rect.BottomLeft));
            vectors.Add(Matrix3x2.TransformPoint(mat, rect.TopLeft));
            vectors.Add(Matrix3x2.TransformPoint(mat, rect.TopRight));
            vectors.Add(Matrix3x2.TransformPoint(mat, rect.BottomRight));

            // The loop starts from the extreme float values and keeps the smallest and largest X
            // and Y of the four corners. For example, a 10 by 10 square rotated by 45 degrees
            // gives a result of about 14.14 by 14.14, which is larger than the input.
            var minX = float.MaxValue;
            var maxX = float.MinValue;
            var minY = float.MaxValue;
            var maxY = float.MinValue;
            foreach (var v in vectors)
            {
                minX = Math.Min(v.X, minX);
                maxX = Math.Max(v.X, maxX);
                minY = Math.Min(v.Y, minY);
                maxY = Math.Max(v.Y, maxY);
            }

            return new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }
    }
}
