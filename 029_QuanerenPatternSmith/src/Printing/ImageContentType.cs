/*
 * Two image content kinds; Filled, as value zero, is the default.
 */
namespace Quaneren.PatternSmith.Printing
{
    public enum ImageContentType
    {
        Filled,
        Unfilled
    }
}
