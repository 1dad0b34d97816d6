/*
 * Extension style choice, with explicit values: Normal is 0 and Unextended is 1.
 */
namespace Quaneren.Core.Entities
{
    public enum ExtensionStyle
    {
        Normal = 0,
        Unextended = 1
    }
}
