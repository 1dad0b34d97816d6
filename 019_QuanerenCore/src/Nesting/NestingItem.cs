/*
 * Base for nesting items, holding a spacing value and a flag for whether it overrides; both fixed
 * at construction.
 */
namespace Quaneren.Core.Nesting
{
    public abstract class NestingItem
    {
        protected NestingItem(bool useSpacingOverride, double spacing)
        {
            UseSpacingOverride = useSpacingOverride;
            SpacingOverride = spacing;
        }

        public bool UseSpacingOverride { get; }

        public double SpacingOverride { get; }
    }
}
