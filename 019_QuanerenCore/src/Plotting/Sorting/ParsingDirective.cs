/*
 * Four parsing choices; Default is an alias for InternalsOnly, so both share the value zero.
 */
namespace Quaneren.Core.Plotting.Sorting
{
    public enum ParsingDirective
    {
        InternalsOnly,
        PerimeterOnly,
        InternalsAndPerimeter,
        PartialPerimeter,
        Default = InternalsOnly
    }
}
