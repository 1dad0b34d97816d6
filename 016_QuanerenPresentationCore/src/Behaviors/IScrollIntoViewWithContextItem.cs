/*
 * Exposes one settable object property named ScrollIntoViewItem.
 */
namespace Quaneren.Presentation.Core.Behaviors
{
    public interface IScrollIntoViewWithContextItem
    {
        object ScrollIntoViewItem { get; set; }
    }
}
