/*
 * Describes an obstruction for nesting: a perimeter source, its type and condition, an optional
 * filter over Copy objects, and the spacing override inherited from NestingItem. Instances are
 * immutable, and With returns an altered copy.
 */
using System;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting
{
    public class Obstruction : NestingItem
    {
        public Obstruction(IPerimeterProvider perimeter, bool useSpacingOverride,
            double spacing, ObstructionType type, ObstructionCondition condition,
            Func<Copy, bool> filter = null) : base(useSpacingOverride, spacing)
        {
            Perimeter = perimeter;
            Type = type;
            Condition = condition;
            Filter = filter;
        }

        public IPerimeterProvider Perimeter { get; }

        public ObstructionType Type { get; }

        public ObstructionCondition Condition { get; }

        /// <summary>
        /// Stays null when no filter was passed; the constructor puts no default in its place.
        /// </summary>
        public Func<Copy, bool> Filter { get; }

        /// <summary>
        /// Null arguments keep the current values, so With can never reset Filter or Perimeter to
        /// null.
        /// </summary>
        public Obstruction With(IPerimeterProvider perimeter = null,
            bool? useSpacingOverride = null, double? spacing = null,
            ObstructionType? type = null, ObstructionCondition? condition = null,
            Func<Copy, bool> filter = null)
        {
            return new Obstruction(
                perimeter ?? Perimeter,
                useSpacingOverride ?? UseSpacingOverride,
                spacing ?? SpacingOverride,
                type ?? Type,
                condition ?? Condition,
                filter ?? Filter
            );
        }
    }
}
