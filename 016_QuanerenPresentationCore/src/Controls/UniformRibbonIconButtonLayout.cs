/*
 * Layout choice for ribbon icon buttons; Normal is zero, making it the default.
 */
namespace Quaneren.Presentation.Core.Controls
{
    public enum UniformRibbonIconButtonLayout
    {
        Normal,
        Compact,
    }
}
