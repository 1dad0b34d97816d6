using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core.Nesting.SimpleNester
{
    /// <summary>
    /// What the simple nester places and how: the spacing between items (when applyMinimumSpacing is
    /// set), the height of a stack (UseCustomHeight takes maxStack, UseSquareArea works one out so
    /// the layout is about square), the group placed items are put in and a callback for the result.
    /// </summary>
    public class SimpleNesterOptions<T>
    {
        public SimpleNesterOptions(
            IEnumerable<Nestable<T>> items,
            Guid? group = null,
            bool applyMinimumSpacing = false,
            double horizontalMinimumSpacing = 0,
            double verticalMinimumSpacing = 0,
            SimpleNesterStackOption stackingOption = SimpleNesterStackOption.UseSquareArea,
            double maxStack = 0,
            SimplePatternNesterCallbackMethod<T> callback = null)
        {
            Items = items.ToList().AsReadOnly();
            Group = group;
            ApplyMinimumSpacing = applyMinimumSpacing;
            HorizontalMinimumSpacing = horizontalMinimumSpacing;
            VerticalMinimumSpacing = verticalMinimumSpacing;
            StackingOption = stackingOption;
            MaxStack = maxStack;
            Callback = callback;
        }

        public IReadOnlyList<Nestable<T>> Items { get; }

        public Guid? Group { get; }

        public bool ApplyMinimumSpacing { get; }

        public double HorizontalMinimumSpacing { get; }

        public double VerticalMinimumSpacing { get; }

        public SimpleNesterStackOption StackingOption { get; }

        public double MaxStack { get; }

        public SimplePatternNesterCallbackMethod<T> Callback { get; }
    }
}
