/*
 * Direction for material groups: Up is 0 and Down is 1.
 */
namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public enum MaterialGroupDirection
    {
        Up,
        Down
    }
}
