/*
 * Internal pattern side: Top, Left, Bottom, Right or None, numbered 0 to 4.
 */
namespace Quaneren.Core.Patterns
{
    enum Side
    {
        Top, Left, Bottom, Right, None
    };
}
