/*
 * Arc output choice, with explicit values: Full is 0 and ExtensionOnly is 1.
 */
namespace Quaneren.Core.Entities.Extends
{
    public enum ArcOutput
    {
        Full = 0,
        ExtensionOnly = 1
    }
}
