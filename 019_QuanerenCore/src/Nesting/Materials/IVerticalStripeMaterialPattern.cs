/*
 * Horizontal repeat width and offset of a vertical stripe material pattern.
 */
namespace Quaneren.Core.Nesting.Materials
{
    public interface IVerticalStripeMaterialPattern
    {
        double HorizontalRepeatWidth { get; }
        double HorizontalOffset { get; }
    }
}
