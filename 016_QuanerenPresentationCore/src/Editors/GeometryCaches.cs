/*
 * Caches Direct2D geometries with their width and height under string keys in a thread-safe
 * dictionary, and Cleanup disposes every cached geometry before emptying it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Editors
{
    public class WordGeometryDictionary : ConcurrentDictionary<string, WordGeometryCache>
    {
        /// <summary>
        /// Null entries are skipped. The dictionary is cleared only after every geometry has been
        /// disposed.
        /// </summary>
        public void Cleanup()
        {
            foreach (KeyValuePair<string, WordGeometryCache> pair in this)
            {
                pair.Value?.Geometry.Dispose();
            }
            Clear();
        }
    }

    public class WordGeometryCache
    {
        public WordGeometryCache(Geometry geometry, double width, double height)
        {
            Geometry = geometry;
            Width = width;
            Height = height;
        }

        public Geometry Geometry { get; }

        public double Width { get; }

        public double Height { get; }
    }
}
