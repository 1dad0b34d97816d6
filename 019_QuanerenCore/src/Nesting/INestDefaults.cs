/*
 * Supplies a default target bite size for nesting as a double.
 */
namespace Quaneren.Core.Nesting
{
    public interface INestDefaults
    {
        double DefaultTargetBiteSize { get; }
    }
}
