/*
 * Wraps a Copy as an immutable nesting item that carries the spacing-override settings from
 * NestingItem. Changes are made by building a new instance through With.
 */
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting
{
    public class NestingCopy : NestingItem
    {
        public NestingCopy(Copy copy) : this(copy, false, 0)
        {
        }

        public NestingCopy(Copy copy, bool useSpacingOverride,
            double spacing) : base(useSpacingOverride, spacing)
        {
            Copy = copy;
        }

        public Copy Copy { get; }

        /// <summary>
        /// A null argument keeps the current value, so With cannot set Copy to null.
        /// </summary>
        public NestingCopy With(Copy copy = null,
            bool? useSpacingOverride = null, double? spacing = null)
        {
            return new NestingCopy(
                copy ?? Copy,
                useSpacingOverride ?? UseSpacingOverride,
                spacing ?? SpacingOverride
            );
        }
    }
}
