/*
 * Direction for part groups: Up is 0 and Down is 1.
 */
namespace Quaneren.Core.Entities.Parts
{
    public enum PartGroupDirection
    {
        Up,
        Down
    }
}
