/*
 * Three text block scrolling modes: none, automatic, and on hover.
 */
namespace Quaneren.Presentation.Core.Controls
{
    public enum UniformScrollingTextBlockMode
    {
        NoScroll,
        AutoScroll,
        HoverScroll
    }
}
