/*
 * Maps Direct2D brushes to per-brush stroke width multipliers. The copy constructor keeps the
 * brushes but gives each default properties with multiplier 1. Replace moves an entry's properties
 * to a new brush key and throws if the old brush is absent. WithStrokeWidthMultiplier returns a
 * new map with every brush set to one multiplier and leaves this one unchanged.
 */
using System.Collections.Generic;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Rendering
{
    public class ScalableBrushes : Dictionary<Brush, ScalableBrushProperties>
    {
        public ScalableBrushes()
        {
        }

        public ScalableBrushes(ScalableBrushes brushes)
        {
            foreach (var item in brushes)
            {
                base.Add(item.Key, new ScalableBrushProperties());
            }
        }

        public void Replace(Brush oldBrush, Brush newBrush)
        {
            var old = this[oldBrush];

            Remove(oldBrush);

            Add(newBrush, old);
        }

        public ScalableBrushes WithStrokeWidthMultiplier(float multiplier)
        {
            var brushes = new ScalableBrushes();
            foreach (KeyValuePair<Brush, ScalableBrushProperties> item in this)
            {
                brushes.Add(item.Key, item.Value.With(strokeWidthMultiplier: multiplier));
            }

            return brushes;
        }
    }

    public class ScalableBrushProperties
    {
        public ScalableBrushProperties(float strokeWidthMultiplier = 1f)
        {
            StrokeWidthMultiplier = strokeWidthMultiplier;
        }

        public float StrokeWidthMultiplier { get; }

        /// <summary>
        /// A null argument yields 1, not the current multiplier.
        /// </summary>
        public ScalableBrushProperties With(float? strokeWidthMultiplier = null)
        {
            return new ScalableBrushProperties(strokeWidthMultiplier ?? 1f);
        }
    }
}
