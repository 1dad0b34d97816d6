/*
 * Part unit of measure: Each is 0 and Length is 1.
 */
namespace Quaneren.Core.Entities.Parts
{
    public enum PartUnitOfMeasure
    {
        Each,
        Length
    }
}
