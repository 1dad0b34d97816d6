/*
 * Four fill colour choices for projections, numbered zero to three.
 */
namespace Quaneren.Presentation.Core.Projection
{
    public enum ProjectionFillColorType
    {
        BinId = 0,
        OrderId = 1,
        Group = 2,
        Copy = 3
    }
}
