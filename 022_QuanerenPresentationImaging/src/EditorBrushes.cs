/*
 * Defines identity keys for common editor brushes, and a base class that builds two brush maps for
 * a canvas, one keyed by object and one by colour. Subclasses fill both maps, and Build must run
 * before Common or User are read.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Quaneren.Presentation.Imaging {
    public class EditorBrush {
        /// <summary>
        /// Each key is a distinct object, so lookups match by reference and no two keys can
        /// collide.
        /// </summary>
        public static readonly object Transparent = new object();

        /// <summary>
        /// Gets an object that identifies the background color for the editor.
        /// </summary>
        public static readonly object Background = new object();

        /// <summary>
        /// Identifies the spatial grid outline render brush.
        /// </summary>
        public static readonly object SpatialGridLine = new object();
    }

    public abstract class EditorBrushes {
        public BrushMap<object> Common { get; private set; }

        public BrushMap<Color> User { get; private set; }

        protected abstract BrushMap<Color> AddUserBrushes(Canvas canvas);

        protected abstract BrushMap<object> AddCommonBrushes(Canvas canvas);

        protected void Build(Canvas canvas) {
            // Common brushes are built first, then user brushes.
            Common = AddCommonBrushes(canvas);
            User = AddUserBrushes(canvas);
        }

        /// <summary>
        /// Falls back to defaultBrush when the key is not found or the resource found is not a
        /// Brush.
        /// </summary>
        protected static Brush GetResourceBrush(Canvas canvas, object key, Brush defaultBrush) {
            return canvas.TryFindResource(key) as Brush ?? defaultBrush;
        }

        /// <summary>
        /// Registers each colour with the canvas only once, storing the int the canvas returns;
        /// repeated colours are skipped.
        /// </summary>
        protected static void TryAddBrush(
            IDictionary<Color, int> map,
            Color color,
            Canvas canvas) {
            if (!map.ContainsKey(color)) {
                map.Add(color, canvas.AddBrush(color));
            }
        }
    }
}
