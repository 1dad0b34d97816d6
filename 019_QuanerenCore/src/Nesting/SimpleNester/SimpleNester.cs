using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Nesting.SimpleNester
{
    /// <summary>
    /// Places items by their bounds in stacks: each stack grows upward from y = 0 until the next item
    /// would pass the stack height, then a new stack starts to the right of the widest item so far.
    /// Items are taken tallest first; the layout starts at the origin.
    /// </summary>
    public static class SimpleNester<T>
    {
        public static SimpleNesterResult<T> Run(SimpleNesterOptions<T> options)
        {
            var horizontalSpacing = options.ApplyMinimumSpacing ? options.HorizontalMinimumSpacing : 0;
            var verticalSpacing = options.ApplyMinimumSpacing ? options.VerticalMinimumSpacing : 0;

            var items = options.Items
                .Select(item => new { Item = item, Bounds = item.GetBounds() })
                .OrderByDescending(i => i.Bounds.Height)
                .ThenByDescending(i => i.Bounds.Width)
                .ToList();

            var tallest = items.Count == 0 ? 0 : items.Max(i => i.Bounds.Height);
            double stackHeight;
            if (options.StackingOption == SimpleNesterStackOption.UseCustomHeight && options.MaxStack > 0)
            {
                stackHeight = options.MaxStack;
            }
            else
            {
                var area = items.Sum(i => (i.Bounds.Width + horizontalSpacing) * (i.Bounds.Height + verticalSpacing));
                stackHeight = Math.Sqrt(area);
            }
            // A stack always takes at least one item, so it is never lower than the tallest one.
            stackHeight = Math.Max(stackHeight, tallest);

            var results = new Dictionary<Nestable<T>, Nestable<T>>();
            var placedBounds = new List<RectangularBounds>();
            double stackX = 0;
            double stackWidth = 0;
            double y = 0;

            foreach (var i in items)
            {
                if (y > 0 && y + i.Bounds.Height > stackHeight)
                {
                    stackX += stackWidth + horizontalSpacing;
                    stackWidth = 0;
                    y = 0;
                }

                var offset = new Point2d(stackX - i.Bounds.Min.X, y - i.Bounds.Min.Y);
                var placed = i.Item.Place(offset, options.Group);
                results[i.Item] = placed;
                placedBounds.Add(placed.GetBounds());

                stackWidth = Math.Max(stackWidth, i.Bounds.Width);
                y += i.Bounds.Height + verticalSpacing;
            }

            var result = new SimpleNesterResult<T>(results, placedBounds.Count == 0 ? new RectangularBounds(Point2d.Zero, Point2d.Zero) : new RectangularBounds(placedBounds));
            options.Callback?.Invoke(result);
            return result;
        }
    }
}
