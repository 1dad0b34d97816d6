/*
 * Trim style: Reluctant is 0 and Greedy is 1.
 */
namespace Quaneren.Core.Entities
{
    public enum TrimStyle
    {
        Reluctant,
        Greedy
    }
}
