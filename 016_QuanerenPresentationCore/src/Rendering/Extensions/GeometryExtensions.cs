/*
 * Helpers for Direct2D transformed geometries. Transform wraps a geometry's source in a new
 * TransformedGeometry, and Unwrap walks down a chain of transformed geometries, yielding each
 * source in turn.
 */
using System.Collections.Generic;
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Rendering.Extensions
{
    public static class GeometryExtensions
    {
        public static Geometry Transform(this Geometry geometry, Matrix3x2 transform)
        {
            var source = geometry;

            // Only one wrapping level is stripped, so a new transform replaces an existing one
            // rather than composing with it. For example, translating an already translated
            // geometry by (5,0) gives a shift of exactly (5,0) from the source.
            if (source is TransformedGeometry sourceTransformed)
            {
                source = sourceTransformed.SourceGeometry;
            }

            // The caller owns the new geometry, and it keeps the source's FlatteningTolerance.
            var transformed = new TransformedGeometry(source.Factory, source, transform)
            { FlatteningTolerance = source.FlatteningTolerance };

            return transformed;
        }

        public static IEnumerable<Geometry> Unwrap(this Geometry geometry)
        {
            Geometry geom = geometry;
            while (geom != null)
            {
                // The input itself is never yielded, and the walk stops at the first geometry that
                // is not transformed or has been disposed.
                if (geom is TransformedGeometry tg && !tg.IsDisposed)
                {
                    geom = tg.SourceGeometry;
                    yield return geom;
                }
                else
                    geom = null;
            }
        }
    }
}
